/*
 * Turns a case into a .erth JSON file that the browser downloads, and reads an uploaded file back
 * into a PersonVM. Both directions use the same JSON options. Download hands the text to a
 * JavaScript function named saveAsFile. Upload does not throw: any failure comes back as a false
 * result with a Farsi message and a null PersonVM.
 */
using ErthOnline.Models;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.JSInterop;
using System;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading.Tasks;

namespace ErthOnline.Services
{
    /// <summary>
    /// A case as a .erth file: the deceased, with the relatives and the estate, as JSON.
    /// </summary>
    public static class SaveLoadJsonFile
    {
        /// <summary>
        /// Web defaults give camelCase names and case-insensitive reading. Null members are not
        /// written, and any JSON member with no matching PersonVM property makes the read fail, so
        /// other JSON is rejected.
        /// </summary>
        private static readonly JsonSerializerOptions jsonOptions = new JsonSerializerOptions(JsonSerializerDefaults.Web)
        {
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping, //Farsi names stay readable
            DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
            UnmappedMemberHandling = JsonUnmappedMemberHandling.Disallow
        };

        public static async Task Download(IJSRuntime jsRuntime, PersonVM movareth)
        {
            var json = JsonSerializer.Serialize(movareth, jsonOptions);
            // The file name is the full name plus .erth; a null FullName gives just .erth.
            await jsRuntime.InvokeVoidAsync("saveAsFile", movareth.FullName + ".erth", json);
        }

        public static async Task<(bool Success, string Message, PersonVM Result)> Upload(IBrowserFile file)
        {
            try
            {
                // OpenReadStream has a default size limit of 512,000 bytes; a larger file throws
                // and ends as the failure result.
                await using var stream = file.OpenReadStream();
                var movareth = await JsonSerializer.DeserializeAsync<PersonVM>(stream, jsonOptions);
                // A file that holds only the JSON null literal deserializes to null and is
                // reported as not a case file.
                if (movareth != null)
                    return (true, "پرونده " + movareth.FullName + " با موفقیت بارگذاری شد", movareth);
            }
            catch (Exception ex)
            {
                // The exception is only written to the console; the caller gets the generic
                // failure message below.
                Console.WriteLine(ex.Message);
            }
            return (false, "فایل " + file.Name + " پرونده ارث نیست", null);
        }
    }
}
