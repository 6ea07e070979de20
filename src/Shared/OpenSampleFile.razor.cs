/*
 * Lets the user pick a sample problem in a Blazorise modal and passes its path to the parent.
 * ShowModal opens the modal and HideModal only closes it. BtnOkClicked closes it, then raises
 * OnOkClicked with SelectedSample.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Blazorise;
using Microsoft.AspNetCore.Components;

namespace ErthOnline.Shared
{
    public partial class OpenSampleFile
    {
        private Modal ModalRef;

        //The sample problems under wwwroot/samples, by their paths
        private static readonly Dictionary<string, string> Samples = new Dictionary<string, string>
        {
            { "samples/tabagheh1.json", "طبقه اول: همسر، پدر، مادر، پسر و دختر" },
            { "samples/tabagheh2.json", "طبقه دوم: شوهر، جد پدری، برادر و خواهر ابوینی و خواهر امی" }
        };

        /// <summary>
        /// Starts at the first sample's key, so clicking OK without changing the selection still
        /// passes a valid path.
        /// </summary>
        private string SelectedSample { get; set; } = "samples/tabagheh1.json";

        [Parameter]
        public EventCallback<string> OnOkClicked { get; set; }

        private void ShowModal()
        {
            ModalRef.Show();
        }

        private void HideModal()
        {
            ModalRef.Hide();
        }

        private async Task BtnOkClicked()
        {
            ModalRef.Hide();
            await OnOkClicked.InvokeAsync(SelectedSample);
        }
    }
}
