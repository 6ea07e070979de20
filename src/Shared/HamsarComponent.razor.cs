/*
 * Renders a Blazorise card that lists the people returned by repository.Hamsaran(), each with a
 * remove icon, under a header that offers an AddHamsar form while more entries are allowed. The
 * render tree is built by hand rather than from markup. The component subscribes to
 * repository.Notify when initialized and unsubscribes on Dispose; each notification re-renders it
 * through InvokeAsync. Additions pass through AddHamsar, which repeats the count limit before
 * calling the repository.
 */
using System;
using System.Threading.Tasks;
using Blazorise;
using ErthOnline.Models;
using ErthOnline.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace ErthOnline.Shared {
	public class HamsarComponent : ComponentBase, IDisposable {
		[Inject]
		private IRepository repository {get;set;}

		protected override void BuildRenderTree(RenderTreeBuilder builder) {
			// Sequence numbers are fixed literals so the diffing algorithm can match frames
			// between renders, and reusing them inside the loop is expected.
			builder.OpenComponent<Card>(0);
			builder.AddAttribute(1, "style", "max-width: 400px;margin:auto");
			builder.AddAttribute(2, "ChildContent", (RenderFragment)(cardBuilder => {
				cardBuilder.OpenComponent<CardHeader>(3);
				cardBuilder.AddAttribute(4, "style", "margin: auto;");
				cardBuilder.AddAttribute(5, "ChildContent", (RenderFragment)(headerBuilder => {
					headerBuilder.AddMarkupContent(6, "<span>همسر(ان)</span>");
					// Count <= 3 allows up to four entries: with three present the form shows, and
					// with four it is hidden. When MovarethGender is false, the form shows only
					// while the list is empty.
					bool canAddWife = repository.MovarethGender && repository.Hamsaran().Count <= 3;
					bool canAddHusband = !repository.MovarethGender && repository.Hamsaran().Count <= 0;
					if (canAddWife || canAddHusband) {
						headerBuilder.OpenComponent<AddHamsar>(7);
						headerBuilder.AddAttribute(8, "IsMale", repository.MovarethGender);
						headerBuilder.AddAttribute(9, "OnOkClicked", EventCallback.Factory.Create<string>(this, fullName => AddHamsar(fullName)));
						headerBuilder.CloseComponent();
					}
				}));
				cardBuilder.CloseComponent();
				cardBuilder.AddMarkupContent(10, "\n    ");
				cardBuilder.OpenComponent<CardBody>(11);
				cardBuilder.AddAttribute(12, "ChildContent", (RenderFragment)(bodyBuilder => {
					bodyBuilder.OpenComponent<Table>(13);
					bodyBuilder.AddAttribute(14, "Bordered", true);
					bodyBuilder.AddAttribute(15, "ChildContent", (RenderFragment)(tableBuilder => {
						tableBuilder.OpenComponent<TableBody>(16);
						tableBuilder.AddAttribute(17, "ChildContent", (RenderFragment)(rowsBuilder => {
							foreach (Person hamsar in repository.Hamsaran()) {
								rowsBuilder.OpenComponent<TableRow>(18);
								rowsBuilder.AddAttribute(19, "ChildContent", (RenderFragment)(rowBuilder => {
									rowBuilder.OpenComponent<TableRowCell>(20);
									rowBuilder.AddAttribute(21, "ChildContent", (RenderFragment)(cellBuilder => {
										cellBuilder.OpenElement(22, "img");
										cellBuilder.AddAttribute(23, "src", "images/removeIcon.png");
										cellBuilder.AddAttribute(24, "class", "img-icon");
										// The foreach variable is fresh per iteration, so each
										// icon removes its own row's person; the EventCallback
										// bound to this re-renders the component afterwards.
										cellBuilder.AddAttribute(25, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => repository.RemoveHamsar(hamsar)));
										cellBuilder.CloseElement();
										cellBuilder.AddMarkupContent(26, "\n                            ");
										cellBuilder.AddContent(27, hamsar.FullName);
									}));
									rowBuilder.CloseComponent();
								}));
								rowsBuilder.CloseComponent();
							}
						}));
						tableBuilder.CloseComponent();
					}));
					bodyBuilder.CloseComponent();
				}));
				cardBuilder.CloseComponent();
			}));
			builder.CloseComponent();
		}

		protected override void OnInitialized() {
			repository.Notify += OnRepositoryChanged;
		}

		/// <summary>
		/// Detaching the handler stops the repository from keeping the disposed component alive or
		/// re-rendering it.
		/// </summary>
		public void Dispose() {
			repository.Notify -= OnRepositoryChanged;
		}

		public async Task OnRepositoryChanged(string movarethName) {
			// Notify may be raised off the renderer's context, so StateHasChanged is marshalled
			// through InvokeAsync.
			await InvokeAsync(() => {
				StateHasChanged();
			});
		}

	    private void AddHamsar(string fullName) {
		    // Repeats the header's limit, so a fifth entry is refused even if the form was already
		    // open.
		    if (repository.Hamsaran().Count > 3) {
			    return;
		    }

		    repository.AddHamsar(fullName);
	    }
    }
}
