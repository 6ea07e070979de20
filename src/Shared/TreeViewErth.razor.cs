/*
 * Shows one group of people from IRepository, chosen by the Tabagheh parameter, as a Blazorise
 * tree inside a card, with an error alert below it. InitData loads the list at initialization and
 * again whenever the repository raises Notify, after which the component re-renders. Selecting a
 * node reveals icons and dialogs that edit that person. Additions, removals and AbiOmmi changes go
 * through the repository, while gender, alive state and name are changed directly on the Person
 * object. The selection and the expanded nodes are kept in fields and handed back to the tree on
 * every render.
 */
using Blazorise;
using Blazorise.TreeView;
using ErthOnline.Models;
using ErthOnline.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace ErthOnline.Shared
{
    public class TreeViewErth : ComponentBase, IDisposable
    {
        /// <summary>
        /// Captured from the rendered Alert by reference capture; it is null until the first render
        /// and is used to show and hide the error box.
        /// </summary>
        private Alert AlertErrMessage;
        private Person selectedNode;
        /// <summary>
        /// Read by the alert description on each render, so it has to be set before the alert is
        /// shown.
        /// </summary>
        private string ErrMessage = "";
        /// <summary>
        /// Passed to the tree on each render and replaced through ExpandedNodesChanged, so
        /// expansion state survives re-renders instead of being reset.
        /// </summary>
        private IList<Person> ExpandedNodes = new List<Person>();

        [Inject] public IRepository Repository { get; set; }

        /// <summary>
        /// Null when Tabagheh matches no case in InitData, in which case the tree receives null as
        /// its Nodes.
        /// </summary>
        public IList<Person> People { get; set; }
        [Parameter]
        public Tabagheh Tabagheh { get; set; }

        public string Title
        {
            get
            {
                // The text comes from ToFarsiString on the Tabagheh value, so it follows the
                // current parameter.
                return Tabagheh.ToFarsiString();
            }
        }

        /// <summary>
        /// Tabagheh is already assigned when OnInitialized runs, so InitData sees it. There is no
        /// OnParametersSet, so a later change of Tabagheh does not reload People until the
        /// repository next notifies.
        /// </summary>
        protected override void OnInitialized()
        {
            base.OnInitialized();
            InitData();
            Repository.Notify += OnRepositoryChanged;
        }

        public void Dispose()
        {
            Repository.Notify -= OnRepositoryChanged;
        }

        /// <summary>
        /// Picks the repository query for the current Tabagheh and replaces People with its result;
        /// any unlisted value sets People to null.
        /// </summary>
        private void InitData()
        {
            switch (Tabagheh)
            {
                case Tabagheh.Tabagheh1Children:
                    People = Repository.GetChildren();
                    break;
                case Tabagheh.Tabagheh2Ajdad:
                    People = Repository.GetAjdad();
                    break;
                case Tabagheh.Tabagheh2BS:
                    People = Repository.GetBrothersAndSisters();
                    break;
                case Tabagheh.Tabagheh3Akhval:
                    People = Repository.GetAkhval();
                    break;
                case Tabagheh.Tabagheh3Amam:
                    People = Repository.GetAmam();
                    break;
                default:
                    People = null;
                    break;
            }
        }

        /// <summary>
        /// Handler for Repository.Notify; the string argument is not used. InitData runs on a
        /// thread-pool task, then StateHasChanged is routed through InvokeAsync because the
        /// renderer must be called on the component's dispatcher, which the notifying code may not
        /// be on.
        /// </summary>
        private async Task OnRepositoryChanged(string arg)
        {
            await Task.Run(() =>
            {
                InitData();
            });

            await InvokeAsync(() =>
            {
                StateHasChanged();
            });
        }


        /// <summary>
        /// Parent is null when the request comes from the card header dialog, and is the tree node
        /// when it comes from a node's add dialog; Repository.AddChild also receives the current
        /// Tabagheh.
        /// </summary>
        private void AddNewPersonClicked(Person child, Person parent)
        {

            try
            {
                Repository.AddChild(parent, child, Tabagheh);
                StateHasChanged();
            }
            catch (Exception e)
            {

                // Any exception from AddChild is shown instead of propagating: its message goes
                // into ErrMessage and the alert is opened, and the event callback's re-render puts
                // the message on screen.
                ErrMessage = e.Message;
                AlertErrMessage.Show();
            }

        }

        /// <summary>
        /// Builds the path from gender, an optional suffix and the extension. A living Male gives
        /// "/images/man.png" and a dead Female gives "/images/womandead.png"; a gender matching no
        /// case leaves only ".png" or "dead.png".
        /// </summary>
        private string GetNodeImage(Person person)
        {
            var result = "";

            switch (person.Gender)
            {
                case Gender.Male:
                    result = "/images/man";
                    break;
                case Gender.Female:
                    result = "/images/woman";
                    break;
                case Gender.Neutral:
                    result = "/images/neutral";
                    break;
                default: break;
            }

            result += person.IsAlive ? "" : "dead";

            result += ".png";

            return result;
        }

        /// <summary>
        /// Unknown, or any value without a case, yields an empty src.
        /// </summary>
        private string GetAbiOmmiIcon(Person person)
        {

            switch (person.AbiOmmi)
            {
                case AbiOmmi.Abavaini:
                    return "/images/abavaini.png";
                case AbiOmmi.Abi:
                    return "/images/abi.png";
                case AbiOmmi.Ommi:
                    return "/images/ommi.png";
                default:
                    return "";
            }
        }

        /// <summary>
        /// Gender cannot be changed under Tabagheh2Ajdad, and a click acts only on the currently
        /// selected node, so an unselected node's icon does nothing. The value steps up one enum
        /// number at a time and wraps to Male once it reaches Neutral or higher. The Person is
        /// edited in place without calling the repository.
        /// </summary>
        private void ChangeGenderClicked(Person person)
        {
            if (Tabagheh == Tabagheh.Tabagheh2Ajdad)
                return;

            if (selectedNode != null && selectedNode.Equals(person))
            {
                if (person.Gender >= Gender.Neutral)
                    person.Gender = Gender.Male;
                else
                    person.Gender++;
            }
        }

        /// <summary>
        /// Edits the Person in place; the icon that calls this is rendered only for the selected
        /// node.
        /// </summary>
        private void ChangeAliveClicked(Person person)
        {
            person.IsAlive = !person.IsAlive;
        }

        /// <summary>
        /// Does nothing for Tabagheh1Children or Tabagheh2Ajdad. Each click advances Unknown to
        /// Abi, Abi to Ommi and Ommi to Abavaini. Abavaini, or any other value, falls back to
        /// Unknown because newType starts there.
        /// </summary>
        private void ChangeAbiOmmiClicked(Person person)
        {
            if (Tabagheh == Tabagheh.Tabagheh1Children || Tabagheh == Tabagheh.Tabagheh2Ajdad)
                return;

            var newType = AbiOmmi.Unknown;
            if (person.AbiOmmi == AbiOmmi.Unknown)
            {
                newType = AbiOmmi.Abi;
            }
            else if (person.AbiOmmi == AbiOmmi.Abi)
            {
                newType = AbiOmmi.Ommi;
            }
            else if (person.AbiOmmi == AbiOmmi.Ommi)
            {
                newType = AbiOmmi.Abavaini;
            }
            Repository.SetAbiOmmi(person, newType);


        }


        /// <summary>
        /// Removes the person through the repository for the current Tabagheh and clears the
        /// selection, so the footer and per-node buttons no longer point at the removed person.
        /// </summary>
        private void RemoveButtonClicked(bool accept, Person person)
        {
            Repository.RemoveChild(person, Tabagheh);
            selectedNode = null;
            StateHasChanged();
        }

        private void CloseErrorMessage()
        {
            AlertErrMessage.Hide();
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<Card>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(cardBuilder =>
            {
                cardBuilder.OpenComponent<CardHeader>(2);
                cardBuilder.AddAttribute(3, "ChildContent", (RenderFragment)(headerBuilder =>
                {
                    headerBuilder.AddContent(4, Title);
                    headerBuilder.AddMarkupContent(5, "\n");
                    // The header dialog adds at the top level: the parent is null, AbiOmmi starts
                    // as Unknown, and DisabledAbiOmmi is false.
                    headerBuilder.OpenComponent<NewPersonDialog>(6);
                    headerBuilder.AddAttribute(7, "OnOkClicked",
                        EventCallback.Factory.Create<Person>(this, childPerson => AddNewPersonClicked(childPerson, null)));
                    headerBuilder.AddAttribute(8, "DisabledAbiOmmi", false);
                    headerBuilder.AddAttribute(9, "AbiOmmiValue", AbiOmmi.Unknown);
                    headerBuilder.AddAttribute(10, "Tabagheh", Tabagheh);
                    headerBuilder.CloseComponent();
                }));
                cardBuilder.CloseComponent();
                cardBuilder.AddMarkupContent(11, "\n");
                cardBuilder.OpenComponent<CardBody>(12);
                cardBuilder.AddAttribute(13, "class", "tree-view-container");
                cardBuilder.AddAttribute(14, "ChildContent", (RenderFragment)(bodyBuilder =>
                {
                    bodyBuilder.OpenComponent<TreeView<Person>>(15);
                    bodyBuilder.AddAttribute(16, "Nodes", People);
                    // Children supplies the child nodes; HasChildNodes checks for null first, so a
                    // person without a Children list is treated as a leaf.
                    bodyBuilder.AddAttribute(17, "GetChildNodes", (Func<Person, IEnumerable<Person>>)(person => person.Children));
                    bodyBuilder.AddAttribute(18, "HasChildNodes", (Func<Person, bool>)(person => person.Children != null && person.Children.Any()));
                    // Two-way binding of the selection: the tree reports clicks through
                    // SelectedNodeChanged, and the stored value is passed back in on the next
                    // render.
                    bodyBuilder.AddAttribute(19, "SelectedNode", selectedNode);
                    bodyBuilder.AddAttribute(20, "SelectedNodeChanged",
                        EventCallback.Factory.Create<Person>(this, value => selectedNode = value));
                    bodyBuilder.AddAttribute(21, "ExpandedNodes", ExpandedNodes);
                    bodyBuilder.AddAttribute(22, "ExpandedNodesChanged",
                        EventCallback.Factory.Create<IList<Person>>(this, value => ExpandedNodes = value));
                    // Builds the markup for each node. Only the selected node gets the tick
                    // (clicking it clears the selection) and the edit icons; other nodes show just
                    // the gender image and name. Sequence numbers stay constant even inside the if
                    // blocks, so the diff can match frames whichever branches run.
                    bodyBuilder.AddAttribute(23, "NodeContent", (RenderFragment<Person>)(context => nodeBuilder =>
                    {
                        if (selectedNode != null && selectedNode.Equals(context))
                        {
                            nodeBuilder.OpenElement(24, "img");
                            nodeBuilder.AddAttribute(25, "src", "/images/tick.png");
                            nodeBuilder.AddAttribute(26, "class", "img-icon");
                            nodeBuilder.AddAttribute(27, "onclick",
                                EventCallback.Factory.Create<MouseEventArgs>(this, () => selectedNode = null));
                            nodeBuilder.CloseElement();
                        }

                        nodeBuilder.OpenElement(28, "img");
                        nodeBuilder.AddAttribute(29, "src", GetNodeImage(context));
                        nodeBuilder.AddAttribute(30, "class", "img-icon");
                        nodeBuilder.AddAttribute(31, "onclick",
                            EventCallback.Factory.Create<MouseEventArgs>(this, () => ChangeGenderClicked(context)));
                        nodeBuilder.CloseElement();
                        nodeBuilder.AddMarkupContent(32, "\n");
                        nodeBuilder.AddContent(33, context.FullName);

                        if (selectedNode != null && selectedNode.Equals(context))
                        {
                            nodeBuilder.OpenElement(34, "img");
                            nodeBuilder.AddAttribute(35, "src", "/images/manMovareth.png");
                            nodeBuilder.AddAttribute(36, "class", "img-icon");
                            nodeBuilder.AddAttribute(37, "onclick",
                                EventCallback.Factory.Create<MouseEventArgs>(this, () => ChangeAliveClicked(context)));
                            nodeBuilder.CloseElement();

                            // Hidden for Tabagheh1Children, matching ChangeAbiOmmiClicked, which
                            // ignores that group.
                            if (Tabagheh != Tabagheh.Tabagheh1Children)
                            {
                                nodeBuilder.OpenElement(38, "img");
                                nodeBuilder.AddAttribute(39, "src", GetAbiOmmiIcon(context));
                                nodeBuilder.AddAttribute(40, "class", "img-icon");
                                nodeBuilder.AddAttribute(41, "onclick",
                                    EventCallback.Factory.Create<MouseEventArgs>(this, () => ChangeAbiOmmiClicked(context)));
                                nodeBuilder.CloseElement();
                            }

                            nodeBuilder.OpenComponent<Tooltip>(42);
                            nodeBuilder.AddAttribute(43, "Text", "تغییر نام");
                            nodeBuilder.AddAttribute(44, "Placement", Placement.Left);
                            nodeBuilder.AddAttribute(45, "ChildContent", (RenderFragment)(tooltipBuilder =>
                            {
                                tooltipBuilder.OpenComponent<EditPersonDialog>(46);
                                tooltipBuilder.AddAttribute(47, "FullName", context.FullName);
                                // The new name is written straight onto the Person without a
                                // repository call.
                                tooltipBuilder.AddAttribute(48, "OnOkClicked",
                                    EventCallback.Factory.Create<string>(this, newFullName => context.FullName = newFullName));
                                tooltipBuilder.CloseComponent();
                            }));
                            nodeBuilder.CloseComponent();

                            nodeBuilder.OpenComponent<Tooltip>(49);
                            nodeBuilder.AddAttribute(50, "Text", "حذف");
                            nodeBuilder.AddAttribute(51, "Placement", Placement.Left);
                            nodeBuilder.AddAttribute(52, "ChildContent", (RenderFragment)(tooltipBuilder =>
                            {
                                tooltipBuilder.OpenComponent<DeletePersonDialog>(53);
                                tooltipBuilder.AddAttribute(54, "FullName", context.FullName);
                                tooltipBuilder.AddAttribute(55, "OnOkClicked",
                                    EventCallback.Factory.Create<bool>(this, accept => RemoveButtonClicked(accept, context)));
                                tooltipBuilder.CloseComponent();
                            }));
                            nodeBuilder.CloseComponent();

                            nodeBuilder.OpenComponent<Tooltip>(56);
                            // The tooltip text switches for Tabagheh2Ajdad, but either way the
                            // dialog calls AddNewPersonClicked with this node as the parent.
                            nodeBuilder.AddAttribute(57, "Text", Tabagheh == Tabagheh.Tabagheh2Ajdad ? "افزودن پدر یا مادر" : "افزودن فرزند");
                            nodeBuilder.AddAttribute(58, "Placement", Placement.Left);
                            nodeBuilder.AddAttribute(59, "ChildContent", (RenderFragment)(tooltipBuilder =>
                            {
                                tooltipBuilder.OpenComponent<NewPersonDialog>(60);
                                tooltipBuilder.AddAttribute(61, "OnOkClicked",
                                    EventCallback.Factory.Create<Person>(this, childPerson => AddNewPersonClicked(childPerson, context)));
                                // Node-level additions pass this node's AbiOmmi with
                                // DisabledAbiOmmi true, unlike the header dialog.
                                tooltipBuilder.AddAttribute(62, "DisabledAbiOmmi", true);
                                tooltipBuilder.AddAttribute(63, "AbiOmmiValue", context.AbiOmmi);
                                tooltipBuilder.AddAttribute(64, "Tabagheh", Tabagheh);
                                tooltipBuilder.CloseComponent();
                            }));
                            nodeBuilder.CloseComponent();
                        }
                    }));
                    bodyBuilder.CloseComponent();
                }));
                cardBuilder.CloseComponent();
                cardBuilder.AddMarkupContent(65, "\n");
                cardBuilder.OpenComponent<CardFooter>(66);
                cardBuilder.AddAttribute(67, "ChildContent", (RenderFragment)(footerBuilder =>
                {
                    // Shows the selected person's ToString text, or nothing when no node is
                    // selected.
                    footerBuilder.AddContent(68, selectedNode?.ToString());
                }));
                cardBuilder.CloseComponent();
            }));
            builder.CloseComponent();
            builder.AddMarkupContent(69, "\n\n");
            builder.OpenComponent<Alert>(70);
            builder.AddAttribute(71, "Color", Color.Danger);
            builder.AddAttribute(72, "Dismisable", true);
            builder.AddAttribute(73, "ChildContent", (RenderFragment)(alertBuilder =>
            {
                alertBuilder.OpenComponent<AlertMessage>(74);
                alertBuilder.AddAttribute(75, "ChildContent", (RenderFragment)(messageBuilder =>
                {
                    messageBuilder.AddMarkupContent(76, "خطا!");
                }));
                alertBuilder.CloseComponent();
                alertBuilder.AddMarkupContent(77, "\n");
                alertBuilder.OpenComponent<AlertDescription>(78);
                alertBuilder.AddAttribute(79, "ChildContent", (RenderFragment)(descriptionBuilder =>
                {
                    descriptionBuilder.AddContent(80, ErrMessage);
                }));
                alertBuilder.CloseComponent();
                alertBuilder.AddMarkupContent(81, "\n");
                alertBuilder.OpenComponent<CloseButton>(82);
                alertBuilder.AddAttribute(83, "Clicked", EventCallback.Factory.Create(this, CloseErrorMessage));
                alertBuilder.AddAttribute(84, "style", "float: left;");
                alertBuilder.CloseComponent();
            }));
            // Stores the Alert instance in AlertErrMessage, which AddNewPersonClicked and
            // CloseErrorMessage use.
            builder.AddComponentReferenceCapture(85, value => AlertErrMessage = (Alert)value);
            builder.CloseComponent();
        }

    }

}
