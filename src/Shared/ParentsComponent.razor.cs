/*
 * The logic behind the parents' panel. One bool picks father or mother for both adding and
 * removing, and the panel redraws on every Repository.Notify.
 */
using System;
using System.Threading.Tasks;
using ErthOnline.Services;
using Microsoft.AspNetCore.Components;

namespace ErthOnline.Shared
{
    public partial class ParentsComponent : IDisposable
    {
        [Inject]
        private IRepository Repository { get; set; }

        protected override void OnInitialized()
        {
            Repository.Notify += OnRepositoryChanged;
        }

        public void Dispose()
        {
            Repository.Notify -= OnRepositoryChanged;
        }

        /// <summary>
        /// The name is not used; any notification redraws the panel.
        /// </summary>
        private async Task OnRepositoryChanged(string movarethName)
        {
            await InvokeAsync(StateHasChanged);
        }

        private void AddParent(bool isFather, string fullName)
        {
            // A parent added here is always alive; the second argument of SetFather and SetMother
            // is whether the parent is alive.
            if (isFather)
                Repository.SetFather(fullName, true);
            else
                Repository.SetMother(fullName, true);
        }

        private void RemoveParent(bool isFather)
        {
            if (isFather)
                Repository.RemoveFather();
            else
                Repository.RemoveMother();
        }
    }
}
