/*
 * The logic behind the result view. Calculate runs Repository.Calc and shows the results. Any
 * InvalidateResult raised by the repository hides them again until the next Calculate. Whole and
 * Shares turn each SahmolErth into the total and the labelled non-zero parts that the view lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ErthOnline.Models;
using ErthOnline.Services;
using Microsoft.AspNetCore.Components;

namespace ErthOnline.Shared
{
    public partial class CalculateErth : IDisposable
    {
        [Inject]
        private IRepository Repository { get; set; }

        private bool showResult;

        protected override void OnInitialized()
        {
            Repository.InvalidateResult += OnInvalidateResult;
        }

        /// <summary>
        /// Unsubscribing keeps the repository from holding and redrawing a component that is gone.
        /// </summary>
        public void Dispose()
        {
            Repository.InvalidateResult -= OnInvalidateResult;
        }

        private void OnInvalidateResult()
        {
            showResult = false;
            // InvokeAsync runs StateHasChanged on the component's dispatcher, whichever thread
            // raised the event; its task is not awaited.
            InvokeAsync(StateHasChanged);
        }

        private void Calculate()
        {
            Repository.Calc(); //Calc itself may invalidate the results before it has them
            showResult = true;
        }

        private static double Whole(SahmolErth sahmolErth)
        {
            // Example: farz 1/2 + gherabat 1/6 + rad 0 − naghs 1/12 = 7/12.
            return sahmolErth.SahmByFarz + sahmolErth.SahmByGherabat + sahmolErth.SahmByRad - sahmolErth.SahmByNaghs;
        }

        /// <summary>
        /// The non-zero shares of an heir; those by gherabat and by rad also over what the farz shares left.
        /// </summary>
        private IEnumerable<(string Title, double Sahm, double Nesbi)> Shares(SahmolErth sahmolErth)
        {
            // remain is what all heirs' farz shares leave of 1. For example, farz shares of 1/2
            // and 1/6 leave 1/3, so a gherabat share of 1/6 shows a Nesbi of 1/2.
            var remain = 1 - Repository.SahmolErthes.Sum(s => s.SahmByFarz);
            var shares = new[]
            {
                ("سهم به فرض", sahmolErth.SahmByFarz, 0.0),
                ("سهم به قرابت", sahmolErth.SahmByGherabat, sahmolErth.SahmByGherabat / remain),
                ("سهم به رد", sahmolErth.SahmByRad, sahmolErth.SahmByRad / remain),
                ("کسر به سبب نقص", sahmolErth.SahmByNaghs, 0.0)
            };
            // Values within 1e-9 of zero are dropped, so tiny leftovers of double sums show no
            // row. The farz and naghs rows carry a Nesbi of 0.
            return shares.Where(share => Math.Abs(share.Item2) > 1e-9);
        }
    }
}
