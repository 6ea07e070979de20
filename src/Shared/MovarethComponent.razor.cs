/*
 * The logic behind the deceased's form. It redraws on every Repository.Notify. A gender change
 * stores the new gender, removes every spouse and then calls OnMovarethChanged.
 */
using System;
using System.Threading.Tasks;
using ErthOnline.Services;
using Microsoft.AspNetCore.Components;

namespace ErthOnline.Shared
{
    public partial class MovarethComponent : IDisposable
    {
        [Inject]
        private IRepository Repository { get; set; }

        [Parameter]
        public EventCallback<bool> OnMovarethChanged { get; set; }

        protected override void OnInitialized()
        {
            Repository.Notify += OnRepositoryChanged;
        }

        public void Dispose()
        {
            Repository.Notify -= OnRepositoryChanged;
        }

        /// <summary>
        /// The name is not used; any notification redraws the form.
        /// </summary>
        private async Task OnRepositoryChanged(string movarethName)
        {
            await InvokeAsync(StateHasChanged);
        }

        private async Task OnGenderChanged(bool isMale)
        {
            Repository.MovarethGender = isMale;
            Repository.RemoveAllHamsaran(); //The spouses' gender follows the deceased's
            // The parent is called after the repository changes, so it already sees the new gender
            // and no spouses.
            await OnMovarethChanged.InvokeAsync(isMale);
        }
    }
}
