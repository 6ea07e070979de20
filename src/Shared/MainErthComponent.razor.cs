/*
 * Renders the app's main page in code: a toolbar card with new, sample, open and save actions,
 * then either a waiting image while the repository is busy or four collapsible sections followed
 * by CalculateErth. The four visibility flags and needToRefresh are the only state held here.
 * Toolbar handlers reset those flags and hand creating, loading and saving to the injected
 * IRepository. The repository's NotifyOneMessage event is subscribed in OnInitialized, removed in
 * Dispose, and each message is forwarded to the toast service. Every event callback is created
 * with this component as receiver, so Blazor re-renders it after each handler completes.
 */
using Blazorise;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using System;
using System.Threading.Tasks;
using ErthOnline.Models;
using ErthOnline.Services;
namespace ErthOnline.Shared
{
    public class MainErthComponent : ComponentBase, IDisposable
    {
        [Inject]
        private ToastService toastService { get; set; }
        [Inject]
        private IJSRuntime JsRuntime { get; set; }
        [Inject]
        private IRepository repository { get; set; }

        /// <summary>
        /// Each flag is passed as Visible to one section's Collapse; the header button flips it,
        /// and the collapse follows on the next render.
        /// </summary>
        private bool tabagheh1Visible = false;
        private bool tabagheh2Visible = false;
        private bool tabagheh3Visible = false;
        private bool movarethVisible = false;

        /// <summary>
        /// When true, the movareth section shows a refresh button in place of HamsarComponent;
        /// MovarethOrHamsaranHaveChanged sets it and ShowHamsar clears it.
        /// </summary>
        private bool needToRefresh = false;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<Card>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(cardBuilder =>
            {
                cardBuilder.OpenComponent<CardBody>(2);
                cardBuilder.AddAttribute(3, "style", "display:flex;margin:auto");
                cardBuilder.AddAttribute(4, "ChildContent", (RenderFragment)BuildToolbar);
                cardBuilder.CloseComponent();
            }));
            builder.CloseComponent();

            // While IsWorking is true, only the toolbar and a waiting image are rendered, and the
            // early return drops every section and CalculateErth from the tree until a later
            // render finds the repository idle.
            if (repository.IsWorking)
            {
                builder.OpenComponent<Card>(38);
                builder.AddAttribute(39, "ChildContent", (RenderFragment)(cardBuilder =>
                {
                    cardBuilder.OpenComponent<CardBody>(40);
                    cardBuilder.AddAttribute(41, "style", "max-width: 400px;margin:auto;");
                    cardBuilder.AddAttribute(42, "ChildContent", (RenderFragment)(bodyBuilder =>
                    {
                        bodyBuilder.AddMarkupContent(43, "<img src=\"images/waiting.gif\">");
                    }));
                    cardBuilder.CloseComponent();
                }));
                builder.CloseComponent();
                return;
            }

            builder.OpenComponent<Divider>(44);
            builder.CloseComponent();

            // The sequence numbers given to AddAccordion (46, 80, 108, 137) sit between the
            // divider numbers. Each call opens its own region, so the numbers used inside it can
            // restart at 0 without clashing.
            AddAccordion(builder, 46, movarethVisible, () => movarethVisible = !movarethVisible,
                "مشخصات مورث و همسر(ان)", BuildMovarethBody);

            builder.OpenComponent<Divider>(76);
            builder.AddAttribute(77, "DividerType", DividerType.TextContent);
            builder.AddAttribute(78, "Text", "طبقات سه\u200Cگانه");
            builder.CloseComponent();

            AddAccordion(builder, 80, tabagheh1Visible, () => tabagheh1Visible = !tabagheh1Visible,
                "طبقه اول", BuildTabagheh1Body);

            builder.OpenComponent<Divider>(105);
            builder.AddAttribute(106, "DividerType", DividerType.Dotted);
            builder.CloseComponent();

            AddAccordion(builder, 108, tabagheh2Visible, () => tabagheh2Visible = !tabagheh2Visible,
                "طبقه دوم", BuildTabagheh2Body);

            builder.OpenComponent<Divider>(134);
            builder.AddAttribute(135, "DividerType", DividerType.Dotted);
            builder.CloseComponent();

            AddAccordion(builder, 137, tabagheh3Visible, () => tabagheh3Visible = !tabagheh3Visible,
                "طبقه سوم", BuildTabagheh3Body);

            builder.OpenComponent<Divider>(163);
            builder.AddAttribute(164, "DividerType", DividerType.Dotted);
            builder.CloseComponent();

            // CalculateErth is rendered last, after all three tabagheh sections, on every render
            // that does not take the working branch.
            builder.OpenComponent<CalculateErth>(166);
            builder.CloseComponent();
        }

        private void BuildToolbar(RenderTreeBuilder builder)
        {
            builder.OpenComponent<Tooltip>(5);
            builder.AddAttribute(6, "Text", "ایجاد پرونده جدید");
            builder.AddAttribute(7, "ChildContent", (RenderFragment)(tooltipBuilder =>
            {
                // The dialog's OK result arrives as a NewMovarethVM and is handled by NewProject.
                tooltipBuilder.OpenComponent<NewProjectDialog>(8);
                tooltipBuilder.AddAttribute(9, "OnOkClicked", EventCallback.Factory.Create<NewMovarethVM>(this, NewProject));
                tooltipBuilder.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<Tooltip>(11);
            builder.AddAttribute(12, "Text", "باز کردن مساله نمونه");
            builder.AddAttribute(13, "ChildContent", (RenderFragment)(tooltipBuilder =>
            {
                // The sample picker reports a file path string, which OpenSampleFile loads.
                tooltipBuilder.OpenComponent<OpenSampleFile>(14);
                tooltipBuilder.AddAttribute(15, "OnOkClicked", EventCallback.Factory.Create<string>(this, OpenSampleFile));
                tooltipBuilder.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<Tooltip>(17);
            builder.AddAttribute(18, "Text", "باز کردن پرونده\u200C\u200Cای که قبلا بر روی دستگاه خود ذخیره کرده\u200Cاید");
            builder.AddAttribute(19, "ChildContent", (RenderFragment)(tooltipBuilder =>
            {
                tooltipBuilder.OpenElement(20, "img");
                tooltipBuilder.AddAttribute(21, "src", "images/openfile.png");
                tooltipBuilder.AddAttribute(22, "class", "img-icon");
                // This icon only calls the JS function loadFileClicked; the file itself is read
                // through the hidden InputFile below.
                tooltipBuilder.AddAttribute(23, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, InputFileClicked));
                tooltipBuilder.CloseElement();
            }));
            builder.CloseComponent();

            builder.OpenComponent<Tooltip>(25);
            builder.AddAttribute(26, "Text", "دانلود و ذخیره پرونده جاری");
            builder.AddAttribute(27, "ChildContent", (RenderFragment)(tooltipBuilder =>
            {
                tooltipBuilder.OpenElement(28, "img");
                tooltipBuilder.AddAttribute(29, "src", "images/savefile.png");
                tooltipBuilder.AddAttribute(30, "class", "img-icon");
                tooltipBuilder.AddAttribute(31, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SaveAsJson));
                tooltipBuilder.CloseElement();
            }));
            builder.CloseComponent();

            // Hidden file input with id getFile that accepts .erth files; its OnChange passes the
            // chosen file to LoadFromJson.
            builder.OpenComponent<InputFile>(33);
            builder.AddAttribute(34, "OnChange", EventCallback.Factory.Create<InputFileChangeEventArgs>(this, LoadFromJson));
            builder.AddAttribute(35, "id", "getFile");
            builder.AddAttribute(36, "style", "display:none");
            builder.AddAttribute(37, "accept", ".erth");
            builder.CloseComponent();
        }

        /// <summary>
        /// Builds one Accordion whose Collapse takes Visible from the visible argument, with a
        /// full-width header button that runs toggle and body as the collapse body. visible is read
        /// once per render, so toggle must change the field the caller passes. For example,
        /// clicking the first-tabagheh button turns tabagheh1Visible from false to true, and the
        /// re-render after the callback passes true.
        /// </summary>
        private void AddAccordion(RenderTreeBuilder builder, int sequence, bool visible, Action toggle, string title, RenderFragment body)
        {
            // The region scopes the sequence numbers 0 to 16 below, so this helper can be called
            // several times in one render.
            builder.OpenRegion(sequence);
            builder.OpenComponent<Accordion>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(accordionBuilder =>
            {
                accordionBuilder.OpenComponent<Collapse>(2);
                accordionBuilder.AddAttribute(3, "Visible", visible);
                accordionBuilder.AddAttribute(4, "ChildContent", (RenderFragment)(collapseBuilder =>
                {
                    collapseBuilder.OpenComponent<CollapseHeader>(5);
                    collapseBuilder.AddAttribute(6, "ChildContent", (RenderFragment)(headerBuilder =>
                    {
                        headerBuilder.OpenComponent<Heading>(7);
                        headerBuilder.AddAttribute(8, "Size", HeadingSize.Is5);
                        headerBuilder.AddAttribute(9, "ChildContent", (RenderFragment)(headingBuilder =>
                        {
                            headingBuilder.OpenComponent<Button>(10);
                            headingBuilder.AddAttribute(11, "Clicked", EventCallback.Factory.Create(this, toggle));
                            headingBuilder.AddAttribute(12, "class", "btn btn-primary btn-block");
                            headingBuilder.AddAttribute(13, "ChildContent", (RenderFragment)(buttonBuilder =>
                            {
                                // The title is inserted as raw markup, not as encoded text.
                                buttonBuilder.AddMarkupContent(14, title);
                            }));
                            headingBuilder.CloseComponent();
                        }));
                        headerBuilder.CloseComponent();
                    }));
                    collapseBuilder.CloseComponent();

                    collapseBuilder.OpenComponent<CollapseBody>(15);
                    collapseBuilder.AddAttribute(16, "ChildContent", body);
                    collapseBuilder.CloseComponent();
                }));
                accordionBuilder.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        private void BuildMovarethBody(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MovarethComponent>(64);
            // Any change that MovarethComponent reports, whatever its bool value, switches this
            // section to show the refresh button.
            builder.AddAttribute(65, "OnMovarethChanged", EventCallback.Factory.Create<bool>(this, _ => MovarethOrHamsaranHaveChanged()));
            builder.CloseComponent();
            builder.OpenComponent<Divider>(67);
            builder.CloseComponent();
            // Exactly one of HamsarComponent or the refresh button is rendered. Going from the
            // button back to the component creates a new HamsarComponent instance.
            if (!needToRefresh)
            {
                builder.OpenComponent<HamsarComponent>(68);
                builder.CloseComponent();
            }
            if (needToRefresh)
            {
                builder.OpenComponent<Button>(69);
                builder.AddAttribute(70, "Clicked", EventCallback.Factory.Create(this, ShowHamsar));
                builder.AddAttribute(71, "class", "btn-block");
                builder.AddAttribute(72, "style", "max-width: 400px; margin:auto;");
                builder.AddAttribute(73, "ChildContent", (RenderFragment)(buttonBuilder =>
                {
                    buttonBuilder.AddMarkupContent(74, "همسر تغییر کرد.نمایش مجدد");
                }));
                builder.CloseComponent();
            }
        }

        private void BuildTabagheh1Body(RenderTreeBuilder builder)
        {
            builder.OpenComponent<ParentsComponent>(98);
            builder.CloseComponent();
            builder.OpenComponent<Divider>(100);
            builder.CloseComponent();
            builder.OpenComponent<TreeViewErth>(102);
            // The Tabagheh value picks which group of relatives each TreeViewErth shows; this
            // section pairs ParentsComponent with the Tabagheh1Children tree.
            builder.AddAttribute(103, "Tabagheh", Tabagheh.Tabagheh1Children);
            builder.CloseComponent();
        }

        private void BuildTabagheh2Body(RenderTreeBuilder builder)
        {
            builder.OpenComponent<TreeViewErth>(126);
            // The second section shows two trees, Tabagheh2Ajdad followed by Tabagheh2BS.
            builder.AddAttribute(127, "Tabagheh", Tabagheh.Tabagheh2Ajdad);
            builder.CloseComponent();
            builder.OpenComponent<Divider>(129);
            builder.CloseComponent();
            builder.OpenComponent<TreeViewErth>(131);
            builder.AddAttribute(132, "Tabagheh", Tabagheh.Tabagheh2BS);
            builder.CloseComponent();
        }

        private void BuildTabagheh3Body(RenderTreeBuilder builder)
        {
            builder.OpenComponent<TreeViewErth>(155);
            // The third section shows two trees, Tabagheh3Amam followed by Tabagheh3Akhval.
            builder.AddAttribute(156, "Tabagheh", Tabagheh.Tabagheh3Amam);
            builder.CloseComponent();
            builder.OpenComponent<Divider>(158);
            builder.CloseComponent();
            builder.OpenComponent<TreeViewErth>(160);
            builder.AddAttribute(161, "Tabagheh", Tabagheh.Tabagheh3Akhval);
            builder.CloseComponent();
        }

        protected override void OnInitialized()
        {
            // The subscription lasts as long as this component; Dispose removes the same handler.
            repository.NotifyOneMessage += OnGetANotifyMessageFromRepository;

        }

        public void Dispose()
        {
            // Removing the handler stops the repository's event from calling this component after
            // it has left the page.
            repository.NotifyOneMessage -= OnGetANotifyMessageFromRepository;
        }

        private void MovarethOrHamsaranHaveChanged()
        {
            // The refresh button shows up on the render that follows once needToRefresh is true.
            StateHasChanged();
            needToRefresh = true;
        }
        private void ShowHamsar()
        {
            // Clearing the flag brings back HamsarComponent as a newly created component on the
            // next render.
            needToRefresh = false;
        }

        private async Task SaveAsJson()
        {
            // Building and downloading the saved file is left entirely to the repository.
            await repository.SaveAndDownload();

        }

        private async Task LoadFromJson(InputFileChangeEventArgs e)
        {   
            // All sections are collapsed before loading, so the loaded case opens with every
            // section closed.
            SetAllAccordionsVisibility(false);
            await repository.LoadMovareth(e.File);
            // After loading, the hamsar view is restored even if a change had replaced it with the
            // refresh button.
            ShowHamsar();
        }

        private async Task InputFileClicked()
        {
            await JsRuntime.InvokeVoidAsync("loadFileClicked");
        }

        private async Task OpenSampleFile(string strFilePath)
        {
            // The chosen path is written to the console before loading.
            Console.WriteLine(strFilePath);
            SetAllAccordionsVisibility(false);
            // Same steps as LoadFromJson, but with the path overload of LoadMovareth instead of an
            // uploaded file.
            await repository.LoadMovareth(strFilePath);
            ShowHamsar();
        }

        private async Task NewProject(NewMovarethVM person)
        {
            // Sections are collapsed before the repository builds the new file from the dialog's
            // data; needToRefresh stays as it was.
            SetAllAccordionsVisibility(false);
            await repository.NewFile(person);
        }

        private void SetAllAccordionsVisibility(bool visible)
        {
            // One value sets all four flags, so every section opens or closes together.
            movarethVisible = visible;
            tabagheh1Visible = visible;
            tabagheh2Visible = visible;
            tabagheh3Visible = visible;
        }

        private void OnGetANotifyMessageFromRepository(string msg, ToastLevel level)
        {
            // The repository's message and level are passed to the toast service unchanged.
            toastService.ShowToast(msg, level);
        }
    }
}
