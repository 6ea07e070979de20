/*
 * Base for the bUnit tests: it registers the app's services as Program does, swaps in an
 * HttpClient that reads files from src/wwwroot, and gives helpers to build people and check
 * computed shares. Tests use the container's single IRepository, either through a rendered page or
 * through SubscribedRepository when they call Calc with no page.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Bunit;
using ErthOnline.Models;
using ErthOnline.Services;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace ErthOnline.Tests
{
    /// <summary>
    /// The services as Program.cs registers them; HttpClient serves src/wwwroot as the host would.
    /// </summary>
    public abstract class ErthTestContext : BunitContext
    {
        protected ErthTestContext()
        {
            Program.AddServices(Services, "http://localhost/");
            // Because it is registered after AddServices, this HttpClient is the one resolved when
            // a single instance is requested.
            Services.AddScoped(sp => new HttpClient(new WwwrootHandler()) { BaseAddress = new Uri("http://localhost/") });
            // Loose mode lets unplanned JS calls such as saveAsFile and loadFileClicked succeed
            // while still being recorded for checks.
            JSInterop.Mode = JSRuntimeMode.Loose;
        }

        protected IRepository Repository => Services.GetRequiredService<IRepository>();

        /// <summary>
        /// The repository with the subscribers that the page's components give it.
        /// </summary>
        protected IRepository SubscribedRepository()
        {
            // Empty handlers take the place of those a rendered page would attach, for tests that
            // run the repository without a page.
            Repository.Notify += name => Task.CompletedTask;
            Repository.NotifyOneMessage += (message, level) => { };
            Repository.InvalidateResult += () => { };
            return Repository;
        }

        protected static Person NewPerson(string fullName, Gender gender, AbiOmmi abiOmmi = AbiOmmi.Unknown, bool isAlive = true)
        {
            return new Person { FullName = fullName, Gender = gender, AbiOmmi = abiOmmi, IsAlive = isAlive };
        }

        /// <summary>
        /// Asserts every heir's whole share (farz + gherabat + rad - naghs) and what they add up to.
        /// </summary>
        protected static void AssertShares(IRepository repository, double total, params (string FullName, double Sahm)[] expected)
        {
            // The whole share is farz + gherabat + rad − naghs. For example, a daughter who takes
            // 1/3 by farz and bears 1/8 naghs ends with 5/24.
            var shares = repository.SahmolErthes.Select(s => (s.FullName, Sahm: s.SahmByFarz + s.SahmByGherabat + s.SahmByRad - s.SahmByNaghs)).ToList();
            // Names are compared sorted, so their order in SahmolErthes does not matter, but a
            // missing or extra heir fails.
            Assert.Equal(expected.Select(e => e.FullName).OrderBy(n => n), shares.Select(s => s.FullName).OrderBy(n => n));
            foreach (var (fullName, sahm) in expected)
                Assert.Equal(sahm, shares.Single(s => s.FullName == fullName).Sahm, 9);
            // The total is below 1 when part of the estate goes to no heir, as when only wives
            // inherit.
            Assert.Equal(total, shares.Sum(s => s.Sahm), 9);
        }

        private class WwwrootHandler : HttpMessageHandler
        {
            protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                // Five levels up from the test binary reaches the repository root. The leading
                // slash is trimmed because Path.Combine would treat a rooted path as absolute and
                // drop the folders before it.
                var path = Path.Combine(AppContext.BaseDirectory, "../../../../../src/wwwroot", request.RequestUri.AbsolutePath.TrimStart('/'));
                // A missing file gives a 404 response instead of an exception.
                return Task.FromResult(File.Exists(path)
                    ? new HttpResponseMessage(HttpStatusCode.OK) { Content = new StringContent(File.ReadAllText(path)) }
                    : new HttpResponseMessage(HttpStatusCode.NotFound));
            }
        }
    }
}
