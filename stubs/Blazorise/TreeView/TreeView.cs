// Stand-in for the Blazorise component library: the tree view, written from ErthOnline's callers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace Blazorise.TreeView
{
    /// <summary>
    /// Nested nodes: a node with children opens and closes, and clicking a node selects it.
    /// </summary>
    public class TreeView<TNode> : ComponentBase
    {
        [Parameter] public IEnumerable<TNode> Nodes { get; set; }

        [Parameter] public Func<TNode, IEnumerable<TNode>> GetChildNodes { get; set; }

        [Parameter] public Func<TNode, bool> HasChildNodes { get; set; }

        [Parameter] public TNode SelectedNode { get; set; }

        [Parameter] public EventCallback<TNode> SelectedNodeChanged { get; set; }

        [Parameter] public IList<TNode> ExpandedNodes { get; set; }

        [Parameter] public EventCallback<IList<TNode>> ExpandedNodesChanged { get; set; }

        [Parameter] public RenderFragment<TNode> NodeContent { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            BuildNodes(builder, Nodes);
        }

        private void BuildNodes(RenderTreeBuilder builder, IEnumerable<TNode> nodes)
        {
            builder.OpenElement(0, "ul");
            builder.AddAttribute(1, "class", "tree-view");
            foreach (var node in nodes ?? Enumerable.Empty<TNode>())
            {
                var hasChildren = HasChildNodes(node);
                var expanded = hasChildren && ExpandedNodes.Contains(node);
                builder.OpenElement(2, "li");
                if (hasChildren)
                {
                    builder.OpenElement(3, "span");
                    builder.AddAttribute(4, "class", "tree-view-toggle");
                    builder.AddAttribute(5, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Toggle(node)));
                    builder.AddContent(6, expanded ? "▾ " : "◂ ");
                    builder.CloseElement();
                }
                builder.OpenElement(7, "span");
                builder.AddAttribute(8, "class", Equals(node, SelectedNode) ? "tree-view-node selected" : "tree-view-node");
                builder.AddAttribute(9, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SelectedNodeChanged.InvokeAsync(node)));
                builder.AddContent(10, NodeContent, node);
                builder.CloseElement();
                if (expanded)
                {
                    builder.OpenRegion(11);
                    BuildNodes(builder, GetChildNodes(node));
                    builder.CloseRegion();
                }
                builder.CloseElement();
            }
            builder.CloseElement();
        }

        private async Task Toggle(TNode node)
        {
            var expandedNodes = new List<TNode>(ExpandedNodes);
            if (!expandedNodes.Remove(node))
                expandedNodes.Add(node);
            await ExpandedNodesChanged.InvokeAsync(expandedNodes);
        }
    }
}
