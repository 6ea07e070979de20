/*
 * Drives the whole case page through bUnit to check the file workflow: the first layout, starting
 * a new case, loading a bundled sample, saving and reopening a case, and refusing a file that is
 * not a case. Each test renders MainErthComponent, or MainLayout around it when a toast must show,
 * acts on the markup or on the shared IRepository from ErthTestContext, and then checks both the
 * DOM and the repository. Sample paths name files under src/wwwroot, which the base context serves
 * through its HttpClient. Saving and opening go through loose JS interop and bUnit's simulated
 * InputFile upload.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Text.Json;
using Bunit;
using ErthOnline.Models;
using ErthOnline.Services;
using ErthOnline.Shared;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using Xunit;

namespace ErthOnline.Tests
{
    public class CaseFileTests : ErthTestContext
    {
        [Fact]
        public void Start_ShowsToolbarAccordionsAndCalculation()
        {
            var cut = Render<MainErthComponent>();

            // The first card body is the toolbar, and its images are read in order: new, sample
            // picker, file picker, save. The later tests click img[1] and img[2] by that order.
            var toolbar = cut.FindAll(".card-body")[0].QuerySelectorAll("img").Select(img => img.GetAttribute("src"));
            Assert.Equal(new[] { "/images/newfile.png", "images/openfile.png", "images/openfile.png", "images/savefile.png" }, toolbar);
            var accordions = cut.FindAll(".accordion button");
            Assert.Equal(new[] { "مشخصات مورث و همسر(ان)", "طبقه اول", "طبقه دوم", "طبقه سوم" }, accordions.Select(b => b.TextContent));
            // There is one TreeViewErth per group of relatives; the other tests index them as 0
            // children, 1 ajdad and 2 brothers and sisters.
            Assert.Equal(5, cut.FindComponents<TreeViewErth>().Count);
            Assert.Single(cut.FindComponents<MovarethComponent>());
            Assert.Single(cut.FindComponents<HamsarComponent>());
            Assert.Single(cut.FindComponents<ParentsComponent>());
            Assert.Contains("محاسبه سهم‌الارث", cut.FindComponent<CalculateErth>().Markup);

            // Accordion bodies start collapsed with an inline display:none. Clicking the second
            // header removes the style attribute entirely rather than changing it, which is why
            // Null is asserted.
            Assert.Equal("display:none;", cut.FindAll(".collapse-card > .card-body")[1].GetAttribute("style"));
            accordions[1].Click();
            Assert.Null(cut.FindAll(".collapse-card > .card-body")[1].GetAttribute("style"));
        }

        [Fact]
        public async Task NewCase_EmptiesTheFamilyAndShowsTheNewDeceased()
        {
            var cut = Render<MainErthComponent>();
            // A sample is loaded first so that the new-case action has a family to empty.
            await cut.InvokeAsync(() => Repository.LoadMovareth("samples/tabagheh1.json"));

            cut.Find("img[src='/images/newfile.png']").Click();
            // Confirm is disabled while the form is still empty.
            Assert.True(cut.Find(".modal .btn-primary").HasAttribute("disabled"));
            cut.Find(".modal input[type=text]").Input("مرحوم جدید");
            // Ticking the box makes the deceased male, as MovarethGender shows below; the number
            // field sets MovarethTarakeh.
            cut.Find(".modal input[type=checkbox]").Change(true);
            cut.Find(".modal input[type=number]").Change("1200");
            cut.Find(".modal .btn-primary").Click();

            // The DOM checks retry until the modal has closed and the trees have been redrawn
            // empty.
            cut.WaitForAssertion(() =>
            {
                Assert.Equal("مرحوم جدید", cut.FindComponent<MovarethComponent>().Find("input[type=text]").GetAttribute("value"));
                Assert.Empty(cut.FindAll(".modal"));
                Assert.Empty(cut.FindAll(".tree-view li"));
            });
            Assert.True(Repository.MovarethGender);
            Assert.Equal(1200, Repository.MovarethTarakeh);
            Assert.Empty(Repository.Hamsaran());
            Assert.Null(Repository.GetFather());
            Assert.Null(Repository.GetMother());
            // Every list of relatives must be cleared, not only the ones the trees show.
            Assert.All(new[] { Repository.GetChildren(), Repository.GetAjdad(), Repository.GetBrothersAndSisters(), Repository.GetAmam(), Repository.GetAkhval() }, Assert.Empty);
        }

        [Fact]
        public async Task OpenSample_LoadsTheChosenSampleIntoEveryPartAndShowsTheToast()
        {
            // The layout is rendered around the page so that the success toast checked below has
            // somewhere to appear.
            var cut = Render<MainLayout>(parameters => parameters.Add(layout => layout.Body, (RenderFragment)(body =>
            {
                body.OpenComponent<MainErthComponent>(0);
                body.CloseComponent();
            })));

            // Toolbar image 1 opens the sample picker, whose option values are sample paths.
            cut.FindAll(".card-body")[0].QuerySelectorAll("img")[1].Click();
            cut.Find(".modal select").Change("samples/tabagheh2.json");
            cut.Find(".modal .btn-primary").Click();

            cut.WaitForAssertion(() =>
            {
                Assert.Contains("با موفقیت بارگذاری شد", cut.Find(".toast.bg-success").TextContent);
                Assert.Equal("مرحومه سارا محمدی", cut.FindComponent<MovarethComponent>().Find("input[type=text]").GetAttribute("value"));
                Assert.Contains("رضا کاظمی", cut.FindComponent<HamsarComponent>().Markup);
                var trees = cut.FindComponents<TreeViewErth>();
                Assert.Contains("یوسف محمدی", trees[1].Markup);
                // Only top-level nodes are counted, not the children under them.
                Assert.Equal(4, trees[2].FindAll(".tree-view > li").Count);
            });

            // Calc goes through InvokeAsync so that any render it causes runs on the renderer's
            // dispatcher.
            await cut.InvokeAsync(Repository.Calc);
            // The first two shares, 1/2 and 1/6, leave 1/3, which the last three split 2:2:1,
            // giving 2/15, 2/15 and 1/15 for a total of 1.
            AssertShares(Repository, 1, ("رضا کاظمی", 1.0 / 2), ("لیلا نوری", 1.0 / 6), ("یوسف محمدی", 2.0 / 15), ("حمید محمدی", 2.0 / 15), ("نرگس محمدی", 1.0 / 15));
        }

        [Fact]
        public async Task SaveThenOpen_GivesBackTheSameCase()
        {
            var cut = Render<MainErthComponent>();
            await cut.InvokeAsync(() => Repository.LoadMovareth("samples/tabagheh2.json"));

            // The saveAsFile call records two arguments: the file name (the deceased's name plus
            // .erth) and the JSON text.
            await cut.Find("img[src='images/savefile.png']").ClickAsync(new MouseEventArgs());
            var saved = JSInterop.Invocations["saveAsFile"].Single().Arguments;
            Assert.Equal("مرحومه سارا محمدی.erth", saved[0]);

            // A different case is loaded first, so the reopen can be seen to replace it.
            await cut.InvokeAsync(() => Repository.NewFile(new NewMovarethVM { FullName = "دیگری" }));
            await cut.FindAll(".card-body")[0].QuerySelectorAll("img")[2].ClickAsync(new MouseEventArgs());
            // Toolbar image 2 only asks JS to open the file dialog; the upload is then simulated
            // on the InputFile.
            JSInterop.VerifyInvoke("loadFileClicked");
            cut.FindComponent<InputFile>().UploadFiles(InputFileContent.CreateFromText((string)saved[1], "case.erth"));

            // Name and IsWorking are checked together so that the wait does not end before loading
            // has finished.
            cut.WaitForAssertion(() => Assert.Equal(("مرحومه سارا محمدی", false), (Repository.MovarethFullName, Repository.IsWorking)));
            var deadBrother = Repository.GetBrothersAndSisters()[3];
            // Loading must rebuild parent links, so a child points back to the very brother object
            // it sits under.
            Assert.Equal(deadBrother, deadBrother.Children.Single().ParentNode);
            await cut.Find("img[src='images/savefile.png']").ClickAsync(new MouseEventArgs());
            // Saving the reopened case must give the same text, so the round trip loses nothing.
            Assert.Equal(saved[1], JSInterop.Invocations["saveAsFile"].Last().Arguments[1]);
            // The saved JSON uses camelCase names, as the hamsaran[0].fullName path shows.
            Assert.Equal("رضا کاظمی", JsonSerializer.Deserialize<JsonElement>((string)saved[1]).GetProperty("hamsaran")[0].GetProperty("fullName").GetString());
        }

        [Fact]
        public async Task OpenAFileThatIsNoCase_ShowsTheErrorAndKeepsTheCase()
        {
            var messages = new List<(string, ToastLevel)>();
            // Toasts are captured from ToastService directly, because no layout is rendered here.
            Services.GetService<ToastService>().OnShow += (message, level) => messages.Add((message, level));
            var cut = Render<MainErthComponent>();
            await cut.InvokeAsync(() => Repository.LoadMovareth("samples/tabagheh1.json"));

            // The file is valid JSON but not shaped like a case, so it is refused for its content,
            // not for a parse error.
            cut.FindComponent<InputFile>().UploadFiles(InputFileContent.CreateFromText("{\"name\": \"not a case\"}", "notes.erth"));

            cut.WaitForAssertion(() => Assert.Equal(ToastLevel.Error, messages.Last().Item2));
            Assert.Equal("فایل notes.erth پرونده ارث نیست", messages.Last().Item1);
            // The case loaded earlier stays in place after the failed open.
            Assert.Equal("مرحوم علی رضایی", Repository.MovarethFullName);
            Assert.Equal(2, Repository.GetChildren().Count);
        }
    }
}
