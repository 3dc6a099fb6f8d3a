using Microsoft.Msagl.Core.Geometry;
using Microsoft.Msagl.Core.Geometry.Curves;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace QuareTro
{
    /// <summary>
    /// Turns a RecoverySystem into an MSAGL graph of icon nodes, a pump node and, for more than two
    /// roots, a merger node, with layer constraints keeping exhaust above supply.
    /// </summary>
    public sealed class RecoverySystemGraphBuilder
    {
        #region CONSTANTS
        private const string PUMP_NODE_ID = "Pump";
        private const string MERGER_NODE_ID = "Merger";

        // Colors:
        private static readonly Microsoft.Msagl.Drawing.Color SUPPLY_BORDER_COLOR = Microsoft.Msagl.Drawing.Color.OrangeRed;
        private static readonly Microsoft.Msagl.Drawing.Color EXHAUST_BORDER_COLOR = Microsoft.Msagl.Drawing.Color.CornflowerBlue;
        private static readonly Microsoft.Msagl.Drawing.Color TRANSPARENT_COLOR = Microsoft.Msagl.Drawing.Color.Transparent;

        // Images:
        private static readonly string EMBEDDED_IMAGES_PATH = "QuareTro.Resources.Images.";
        /// <summary>
        /// Icons are loaded once per type from embedded resources; a missing resource makes type
        /// initialization fail.
        /// </summary>
        private static readonly Image PUMP_ICON = new Bitmap(typeof(RecoverySystemGraphBuilder).Assembly.GetManifestResourceStream(EMBEDDED_IMAGES_PATH + "RsPumpIcon.png"));
        private static readonly Image SUPPLY_ICON = new Bitmap(typeof(RecoverySystemGraphBuilder).Assembly.GetManifestResourceStream(EMBEDDED_IMAGES_PATH + "SupplyIcon.png"));
        private static readonly Image EXHAUST_ICON = new Bitmap(typeof(RecoverySystemGraphBuilder).Assembly.GetManifestResourceStream(EMBEDDED_IMAGES_PATH + "ExhaustIcon.png"));
        #endregion

        /// <summary>
        /// Gets current <see cref="Graph"/> instance of this <see cref="RecoverySystemGraphBuilder"/>.
        /// </summary>
        public Microsoft.Msagl.Drawing.Graph Graph { get; internal set; }

        /// <summary>
        /// Gets or sets the <see cref="RecoverySystem"/> as source for building and updating of <see cref="RecoverySystemGraphBuilder.Graph"/>.
        /// </summary>
        public RecoverySystem Source
        {
            get => source;
            set
            {
                // Assigning Source always rebuilds the graph, even when the same instance is set
                // again.
                source = value;
                RebuildGraph();
            }
        }

        // This font should have the same name as defined
        // in WPF Page containing the GViewer control.
        private readonly string fontFamilyName;

        // Size of the font used for HRU nodes.
        // Usually equal to 1/3 of the font size assigned in the WPF Page;
        private readonly double heNodeFontSize;

        // Main field of the builder that stores a ref
        // to an instance of the analyzing Recovery System.
        private RecoverySystem source;

        /// <summary>
        /// Creates new <see cref="RecoverySystemGraphBuilder"/> instance with an empty <see cref="Graph"/>.
        /// </summary>
        /// <param name="fontFamilySource">Name of the font family that is going to be used in the graph rendering.</param>
        /// <param name="fontSize">Size of font used to display nodes of the graph.</param>
        public RecoverySystemGraphBuilder(string fontFamilySource, double fontSize)
        {
            this.fontFamilyName = fontFamilySource;
            // The label font is a third of the given size; for example 24 becomes 8.
            heNodeFontSize = fontSize / 3.0;
            Graph = new Microsoft.Msagl.Drawing.Graph();
        }

        /// <summary>
        /// Setting Source here builds the graph at once, so recoverySystem must not be null.
        /// </summary>
        public RecoverySystemGraphBuilder(RecoverySystem recoverySystem, string fontFamilySource, double fontSize)
            : this(fontFamilySource, fontSize)
        {
            Source = recoverySystem;
        }

        public static Microsoft.Msagl.Drawing.Color GetHeBorderColor(RsGraphId? graphId)
        {
            if (graphId != null)
            {
                // Supply nodes get the supply colour, exhaust nodes the exhaust colour; a null id
                // means a node without RsGraphId data and gets transparent.
                return graphId.Value.isSupply ? SUPPLY_BORDER_COLOR : EXHAUST_BORDER_COLOR;
            }
            return TRANSPARENT_COLOR;
        }

        /// <summary>
        /// Re-creates the <see cref="Graph"/>, bases on current <see cref="Source"/>.
        /// </summary>
        public void RebuildGraph()
        {
            // Get all root (first in exhaust) heat exchangers from source.
            var roots = Source.Graph.Keys.Where(v => Source.IsRoot(v)).ToArray();

            // A fresh graph replaces the old one, so nodes, edges and constraints never carry over
            // between rebuilds.
            Graph = new Microsoft.Msagl.Drawing.Graph();

            // The merger must exist before edges are connected, because ConnectWithChildren and
            // SetNodesConstraints look it up by id.
            if (Source.RootExhaustsCount + Source.RootSuppliesCount > 2)
                AddMergerNode();

            // The pump is always added, so every rebuilt graph has at least one node before the
            // exchanger nodes.
            AddPumpNode();

            // Compose and draw nodes on the MSAGL graph:
            foreach (var heatExchanger in roots)
            {
                // One node stands for the whole sequential group, identified by its root's id.
                var hes = Source.GetSequentialGroup(heatExchanger);
                var currentPosition = Source.Graph[heatExchanger].Position;

                AddHeNode(hes, currentPosition);
            }

            // Connect nodes with each other to define edges:
            foreach (var rootHe in roots)
            {
                // Get all topological siblings of the last item
                // in sequential group of the root heat exchanger.
                var siblings = Source.Graph[Source.GetSequentialGroup(rootHe).Last()].Children;

                // Edges start at the root's node id, since only roots have nodes, while the
                // children are taken from the group's last member.
                ConnectWithChildren(rootHe, siblings);
            }

            // Constraints run after all nodes exist, as they are chosen by their RsGraphId user
            // data.
            SetNodesConstraints();

            // Right-angle edge routing is set last, after the graph object was replaced above.
            Graph.LayoutAlgorithmSettings.EdgeRoutingSettings.EdgeRoutingMode = Microsoft.Msagl.Core.Routing.EdgeRoutingMode.Rectilinear;
        }

        private Microsoft.Msagl.Drawing.Node AddPumpNode()
        {
            // Create a node with ID = its name on the graph:
            var node = new Microsoft.Msagl.Drawing.Node(PUMP_NODE_ID);
            node.DrawNodeDelegate += OnPumpNodeDrawing;
            // A fixed 16 by 16 box whose corner is at the origin, centred at (8, 8).
            node.NodeBoundaryDelegate += n => CurveFactory.CreateRectangle(16, 16, new Microsoft.Msagl.Core.Geometry.Point(8, 8));

            // Pin the node on to the graph:
            Graph.AddNode(node);

            // Return the pinned node:
            return node;
        }

        /// <summary>
        /// Adds new <see cref="Microsoft.Msagl.Drawing.Node"/> to <see cref="Graph"/> bases on given default <see cref="QuareTro.HeatExchanger"/> and <see cref="System.Int32"/> position value.
        /// </summary>
        private Microsoft.Msagl.Drawing.Node AddHeNode(ICollection<HeatExchanger> hes, int position)
        {
            // "First" is the "Default" or "Root" HE:
            var default_h = hes.First();

            // Create a node with ID = its name on the graph:
            var node = new Microsoft.Msagl.Drawing.Node(default_h.Id.ToString())
            {
                UserData = new RsGraphId(default_h.IsSupply, position)
            };
            // Drawing and boundary are both custom: the icon fills a square derived from the label
            // size.
            node.DrawNodeDelegate += OnHeNodeDrawing;
            node.NodeBoundaryDelegate += Node_NodeBoundaryDelegate;

            // Font settings:
            node.Label.FontName = fontFamilyName;
            node.Label.FontSize = heNodeFontSize;
            node.Label.FontStyle = Microsoft.Msagl.Drawing.FontStyle.Bold;

            // Fraction html tags has no support in MSAGL, using new line instead.
            node.Label.Text = default_h.IsExhaust ? $@"E-{position:00}" : $@"S-{position:00}";
            // The label becomes two lines, such as "E-03" then "N: 2", giving the position and the
            // group size.
            node.Label.Text += "\r\n";
            node.Label.Text += $@"N: {hes.Count():0}";

            // Hide the node's default shape, cause
            // we are drawing our own image in event
            // handler above.
            node.Attr.Color = Microsoft.Msagl.Drawing.Color.Transparent;

            // Pin the node on to the graph:
            Graph.AddNode(node);

            return node;
        }

        /// <summary>
        /// Adds new <see cref="Microsoft.Msagl.Drawing.Edge"/> if it does not exist yet.
        /// </summary>
        private Microsoft.Msagl.Drawing.Edge AddEdgeNoDuplicates(string source, string target)
        {
            // The id "a->b" makes each direction between two nodes appear at most once.
            var edgeId = source + "->" + target;

            // Linear search over all edges per call.
            var edge = Graph.Edges.Where(v => v.Attr.Id == edgeId).FirstOrDefault();
            if (edge == null)
            {
                edge = Graph.AddEdge(source, target);
                edge.Attr.Id = edgeId;
                //Hide all default arrows:
                edge.DrawEdgeDelegate = (e, g) => false;
            }
            return edge;
        }

        /// <summary>
        /// Adds new <see cref="Microsoft.Msagl.Drawing.Node"/> to <see cref="Graph"/> that is used as the "merge" point in RS.
        /// </summary>
        private Microsoft.Msagl.Drawing.Node AddMergerNode()
        {
            var node = new Microsoft.Msagl.Drawing.Node(MERGER_NODE_ID);
            node.Label.Text = "";
            node.Attr.Color = EXHAUST_BORDER_COLOR;
            node.Attr.FillColor = EXHAUST_BORDER_COLOR;
            node.Attr.Shape = Microsoft.Msagl.Drawing.Shape.DrawFromGeometry;
            node.GeometryNode = new Microsoft.Msagl.Core.Layout.Node();
            // A 1 by 1 boundary makes the merger draw as a tiny point where lines join.
            node.NodeBoundaryDelegate = n => CurveFactory.CreateRectangle(1, 1, default(Microsoft.Msagl.Core.Geometry.Point));
            node.DrawNodeDelegate += OnMergeNodeDrawing;

            Graph.AddNode(node);

            return node;
        }

        private void ConnectWithChildren(HeatExchanger parent, ICollection<HeatExchanger> children)
        {
            var pumpNode = Graph.FindNode(PUMP_NODE_ID);
            var mergerNode = Graph.FindNode(MERGER_NODE_ID);

            // First check is it a supply or exhaust root node:
            // Add the exhaust pump to graph only if it's needed;
            // Connect the cluster(exhaust)/dedicated_cluster(supply) node with its children:
            foreach (var child in children)
            {
                // An exhaust root whose child serves the other purpose is routed through the pump.
                if (parent.IsExhaust && child.Purpose != parent.Purpose)
                {
                    var edge1 = AddEdgeNoDuplicates(parent.Id.ToString(), pumpNode.Id);
                    var edge2 = AddEdgeNoDuplicates(pumpNode.Id, child.Id.ToString());

                    edge1.Attr.Color = (parent.IsSupply) ? EXHAUST_BORDER_COLOR : SUPPLY_BORDER_COLOR;
                    edge2.Attr.Color = (parent.IsSupply) ? EXHAUST_BORDER_COLOR : SUPPLY_BORDER_COLOR;
                }
                // The merge/pump points are required if there are more than 2 first nodes in any of RS subcycle:
                else if (parent.IsSupply && child.Purpose != parent.Purpose)
                {
                    // More than three nodes means the pump, merger and at least two exchanger
                    // nodes are present, so the supply path goes through the merger.
                    if (Graph.NodeCount > 3)
                    {
                        var edge1 = AddEdgeNoDuplicates(parent.Id.ToString(), mergerNode.Id);
                        var edge2 = AddEdgeNoDuplicates(mergerNode.Id, child.Id.ToString());

                        edge1.Attr.ArrowheadAtTarget = Microsoft.Msagl.Drawing.ArrowStyle.None;

                        edge1.Attr.Color = (parent.IsSupply) ? EXHAUST_BORDER_COLOR : SUPPLY_BORDER_COLOR;
                        edge2.Attr.Color = (parent.IsSupply) ? EXHAUST_BORDER_COLOR : SUPPLY_BORDER_COLOR;
                    }
                    else
                    {
                        var edge = AddEdgeNoDuplicates(parent.Id.ToString(), child.Id.ToString());

                        edge.Attr.Color = (parent.IsSupply) ? EXHAUST_BORDER_COLOR : SUPPLY_BORDER_COLOR;
                    }

                }
            }
        }

        /// <summary>
        /// Set constraint to edges looking down
        /// </summary>
        private void SetNodesConstraints()
        {
            var pumpNode = Graph.FindNode(PUMP_NODE_ID);
            var mergerNode = Graph.FindNode(MERGER_NODE_ID);
            // Select all nodes on the graph
            // that are first in THEIR sequential groups,
            // and are assigned to exhaust (false) stream.
            var exhaustNodes = Graph.Nodes.Where(v =>
            {
                // Only exchanger nodes carry RsGraphId; pump and merger are left out of both
                // lists.
                if (v.UserData is RsGraphId rsid)
                    return rsid.isSupply == false;
                return false;
            }).ToArray();

            // Then select all nodes on the graph,
            // that are first in THEIR sequential groups,
            // that are assigned to supply (true) stream.
            // Which means they are also its OWN
            // dedicated clusters.
            var supplyNodes = Graph.Nodes.Where(v =>
            {
                if (v.UserData is RsGraphId rsid)
                    return rsid.isSupply;
                return false;
            }).ToArray();

            // Get some constraint tool from Graph:
            // Use In both layouts |two exhaust above one supply| and |one exhaust above two supply|
            var ls = Graph.LayerConstraints;
            // for |two exhaust above one supply|
            if (exhaustNodes.Length + supplyNodes.Length > 2)
            {
                // The exhaust nodes need to be above merger.
                foreach (var he in exhaustNodes)
                    ls.AddUpDownConstraint(he, mergerNode);

                // ...and the pump needs to be below them.
                foreach (var he in exhaustNodes)
                    ls.AddUpDownConstraint(he, pumpNode);

                // suppply nodes need to be below pump.
                foreach (var he in supplyNodes)
                    ls.AddUpDownConstraint(pumpNode, he);
            }
            else // for |one exhaust above two supply|
            {
                // The exhaust nodes need to be above pump.
                foreach (var he in exhaustNodes)
                    ls.AddUpDownConstraint(he, pumpNode);

                // ...and the pump needs to be below them.
                foreach (var he in exhaustNodes)
                    ls.AddUpDownConstraint(he, pumpNode);

                // suppply nodes need to be below pump.
                foreach (var he in supplyNodes)
                    ls.AddUpDownConstraint(pumpNode, he);
            }
        }

        /// <summary>
        /// Draws a node for <see cref="Graph"/> with HRU image inside.
        /// </summary>
        private bool OnHeNodeDrawing(Microsoft.Msagl.Drawing.Node node, object graphics)
        {
            var g = (Graphics)graphics;

            // +++ Draw the Image +++
            // Calculate the position:
            var isSupply = ((RsGraphId)node.UserData).isSupply;

            float w = (float)node.GeometryNode.Width;
            float h = (float)node.GeometryNode.Height;
            float left = (float)(node.GeometryNode.Center.X - w / 2);
            float top = (float)(node.GeometryNode.Center.Y - h / 2);
            // The icon is stretched over the node's full laid-out box, centred on the geometry
            // centre.
            g.DrawImage(isSupply ? SUPPLY_ICON : EXHAUST_ICON, left, top, w, h);
            // --- Draw the Image ---

            return false;
        }

        private bool OnMergeNodeDrawing(Microsoft.Msagl.Drawing.Node node, object graphics)
        {
            node.Attr.LineWidth = 1;
            return false;
        }

        /// <summary>
        /// Draws a node for <see cref="Graph"/> with Pump image inside.
        /// </summary>
        private bool OnPumpNodeDrawing(Microsoft.Msagl.Drawing.Node node, object graphics)
        {
            var g = (Graphics)graphics;

            // +++ Draw the Image +++
            // Calculate the position:
            float w = (float)node.GeometryNode.Width;
            float h = (float)node.GeometryNode.Height;
            float left = (float)(node.GeometryNode.Center.X - w / 2);
            float top = (float)(node.GeometryNode.Center.Y - h / 2);
            // Returning true tells MSAGL that drawing is finished, while the exchanger and merger
            // handlers return false.
            g.DrawImage(PUMP_ICON, left, top, w, h);
            // --- Draw the Image ---

            return true;
        }

        /// <summary>
        /// A square whose side is twice the larger label dimension; for example a 30 by 12 label
        /// gives a 60 by 60 box centred at (30, 30).
        /// </summary>
        private ICurve Node_NodeBoundaryDelegate(Microsoft.Msagl.Drawing.Node n)
        {
            // Get any values you need to calculate current rectangle size:
            float side = (float)Math.Max(n.Label.Width, n.Label.Height) * 2;
            return CurveFactory.CreateRectangle(side, side, new Microsoft.Msagl.Core.Geometry.Point(side / 2, side / 2));
        }
    }
}
