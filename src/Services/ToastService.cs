using System;
using System.Timers;

namespace ErthOnline.Services
{
    public enum ToastLevel
    {
        Info,
        Success,
        Warning,
        Error
    }

    public class ToastService
    {
        public event Action<string, ToastLevel> OnShow;
        public event Action OnHide;

        private Timer countdown;

        /// <summary>
        /// Shows the message, and hides it a few seconds after the last one shown.
        /// </summary>
        public void ShowToast(string message, ToastLevel level)
        {
            OnShow?.Invoke(message, level);
            if (countdown == null)
            {
                // One timer, created with the first toast. It fires once, 5000 ms after it is
                // started.
                countdown = new Timer(5000) { AutoReset = false };
                countdown.Elapsed += (sender, args) => OnHide?.Invoke();
            }
            // Restarting here makes the hide come five seconds after the latest toast. Elapsed
            // runs on a pool thread, so OnHide handlers are not on the render thread.
            countdown.Stop();
            countdown.Start();
        }
    }
}
