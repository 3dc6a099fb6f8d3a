// Stand-in for MSAGL's Microsoft.Msagl.Drawing (the served AutomaticGraphLayout 1.1.12 package holds
// only the layout core): the graph model RecoverySystemGraphBuilder builds, with the members it
// calls. Layout settings and geometry come from the served core.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Msagl.Core.Geometry.Curves;
using Microsoft.Msagl.Layout.Layered;

namespace Microsoft.Msagl.Drawing
{
    public struct Color
    {
        public byte A { get; }
        public byte R { get; }
        public byte G { get; }
        public byte B { get; }

        public Color(byte a, byte r, byte g, byte b)
        {
            A = a; R = r; G = g; B = b;
        }

        public static Color Transparent => new Color(0, 255, 255, 255);
        public static Color OrangeRed => new Color(255, 255, 69, 0);
        public static Color CornflowerBlue => new Color(255, 100, 149, 237);
        public static Color Black => new Color(255, 0, 0, 0);
    }

    public enum FontStyle { Regular = 0, Bold = 1, Italic = 2, Underline = 4, Strikeout = 8 }

    public enum Shape { Box, Ellipse, Circle, Plaintext, DrawFromGeometry }

    public enum ArrowStyle { Normal, None, Tee, Diamond, ODiamond, Generalization }

    public sealed class Label
    {
        public string Text { get; set; }
        public string FontName { get; set; } = "Arial";
        public double FontSize { get; set; } = 12;
        public FontStyle FontStyle { get; set; }

        /// <summary>
        /// Approximate label size from its text: longest line × 0.6 em wide, one em per line high.
        /// </summary>
        public double Width => (Text ?? string.Empty).Split('\n').Select(v => v.TrimEnd('\r').Length).DefaultIfEmpty(0).Max() * FontSize * 0.6;
        public double Height => Math.Max(1, (Text ?? string.Empty).Split('\n').Length) * FontSize;
    }

    public sealed class NodeAttr
    {
        public string Id { get; set; }
        public Color Color { get; set; } = Color.Black;
        public Color FillColor { get; set; } = Color.Transparent;
        public Shape Shape { get; set; } = Shape.Box;
        public double LineWidth { get; set; } = 1;
    }

    public sealed class EdgeAttr
    {
        public string Id { get; set; }
        public Color Color { get; set; } = Color.Black;
        public ArrowStyle ArrowheadAtTarget { get; set; } = ArrowStyle.Normal;
    }

    public delegate bool DelegateToOverrideNodeRendering(Node node, object graphics);
    public delegate ICurve DelegateToSetNodeBoundary(Node node);
    public delegate bool DelegateToOverrideEdgeRendering(Edge edge, object graphics);

    public class Node
    {
        public string Id { get; }
        public object UserData { get; set; }
        public Label Label { get; } = new Label();
        public NodeAttr Attr { get; } = new NodeAttr();
        public Microsoft.Msagl.Core.Layout.Node GeometryNode { get; set; }
        public DelegateToOverrideNodeRendering DrawNodeDelegate { get; set; }
        public DelegateToSetNodeBoundary NodeBoundaryDelegate { get; set; }

        public Node(string id)
        {
            Id = id;
            Label.Text = id;
            Attr.Id = id;
        }
    }

    public class Edge
    {
        public string Source { get; }
        public string Target { get; }
        public Node SourceNode { get; internal set; }
        public Node TargetNode { get; internal set; }
        public EdgeAttr Attr { get; } = new EdgeAttr();
        public DelegateToOverrideEdgeRendering DrawEdgeDelegate { get; set; }

        public Edge(string source, string target)
        {
            Source = source;
            Target = target;
        }
    }

    /// <summary>
    /// Up-down constraints between nodes for the layered layout: the first node is placed above the second.
    /// </summary>
    public sealed class LayerConstraints
    {
        private readonly List<(Node upper, Node lower)> upDown = new List<(Node, Node)>();

        public IReadOnlyList<(Node upper, Node lower)> UpDownConstraints => upDown;

        public void AddUpDownConstraint(Node upperNode, Node lowerNode) => upDown.Add((upperNode, lowerNode));
    }

    public class Graph
    {
        private readonly Dictionary<string, Node> nodes = new Dictionary<string, Node>();
        private readonly List<Edge> edges = new List<Edge>();

        public IEnumerable<Node> Nodes => nodes.Values;
        public IEnumerable<Edge> Edges => edges;
        public int NodeCount => nodes.Count;
        public LayerConstraints LayerConstraints { get; } = new LayerConstraints();
        public SugiyamaLayoutSettings LayoutAlgorithmSettings { get; set; } = new SugiyamaLayoutSettings();

        public void AddNode(Node node) => nodes[node.Id] = node;

        public Node FindNode(string nodeId) => nodes.TryGetValue(nodeId, out Node node) ? node : null;

        /// <summary>
        /// Adds an edge, creating a missing end node as MSAGL does.
        /// </summary>
        public Edge AddEdge(string source, string target)
        {
            Edge edge = new Edge(source, target)
            {
                SourceNode = FindNode(source) ?? AddNewNode(source),
                TargetNode = FindNode(target) ?? AddNewNode(target),
            };
            edges.Add(edge);
            return edge;
        }

        private Node AddNewNode(string id)
        {
            Node node = new Node(id);
            AddNode(node);
            return node;
        }
    }
}
