/*
 * Displays toast notifications raised through the injected ToastService. Its OnShow and OnHide
 * events are subscribed in OnInitialized and removed in Dispose. When they fire, they set the
 * heading, message, CSS classes and visibility that the markup reads, then request a re-render.
 */
using ErthOnline.Services;
using Microsoft.AspNetCore.Components;
using System;

namespace ErthOnline.Shared
{
    public class ToastBase : ComponentBase, IDisposable
    {
        [Inject]
        private ToastService ToastService { get; set; }

        protected string Heading { get; set; }
        protected string Message { get; set; }
        protected bool IsVisible { get; set; }
        protected string BackgroundCssClass { get; set; }
        protected string IconCssClass { get; set; }

        protected override void OnInitialized()
        {
            ToastService.OnShow += ShowToast;
            ToastService.OnHide += HideToast;
        }

        private void ShowToast(string message, ToastLevel level)
        {
            BuildToastSettings(level, message);
            IsVisible = true;
            StateHasChanged();
        }

        private void HideToast()
        {
            IsVisible = false;
            StateHasChanged();
        }

        /// <summary>
        /// Maps a level to the background class, icon class and heading. A level matching no case
        /// leaves the previous toast's values in place (null before the first toast), while Message
        /// is still replaced.
        /// </summary>
        private void BuildToastSettings(ToastLevel level, string message)
        {
            switch (level)
            {
                case ToastLevel.Info:
                    BackgroundCssClass = "bg-info";
                    IconCssClass = "info";
                    Heading = "👌";
                    break;
                case ToastLevel.Success:
                    BackgroundCssClass = "bg-success";
                    IconCssClass = "check";
                    Heading = "😎";
                    break;
                case ToastLevel.Warning:
                    BackgroundCssClass = "bg-warning";
                    IconCssClass = "exclamation";
                    Heading = "😱";
                    break;
                case ToastLevel.Error:
                    BackgroundCssClass = "bg-danger";
                    IconCssClass = "times";
                    Heading = "😔";
                    break;
            }

            Message = message;
        }

        /// <summary>
        /// Unsubscribing stops the service from holding this component and calling StateHasChanged
        /// on it after it has left the page.
        /// </summary>
        public void Dispose()
        {
            ToastService.OnShow -= ShowToast;
            ToastService.OnHide -= HideToast;
        }
    }
}
