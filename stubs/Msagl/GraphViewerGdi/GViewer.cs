// Stand-in for MSAGL's Microsoft.Msagl.GraphViewerGdi.GViewer (the WinForms graph viewer; not
// served, and WinForms needs an X display under Mono): the members 016_QuareTro's RsRenderer2D
// calls by reflection. Setting Graph lays it out with the served MSAGL core (layered layout, the
// graph's settings and up-down constraints); DrawToBitmap paints it with System.Drawing as the
// viewer does: graph fitted into the client area with Y up, each node through its
// DrawNodeDelegate and, unless that returns true, its boundary and label; edges likewise.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using Microsoft.Msagl.Core.Geometry.Curves;
using Microsoft.Msagl.Core.Layout;
using Microsoft.Msagl.Miscellaneous;
using DrawingColor = Microsoft.Msagl.Drawing.Color;
using DrawingGraph = Microsoft.Msagl.Drawing.Graph;
using DrawingNode = Microsoft.Msagl.Drawing.Node;

namespace Microsoft.Msagl.GraphViewerGdi
{
    public class GViewer
    {
        private const int Margin = 10;

        private DrawingGraph graph;
        private GeometryGraph geometryGraph;
        private readonly Dictionary<Microsoft.Msagl.Drawing.Edge, Edge> geometryEdges = new Dictionary<Microsoft.Msagl.Drawing.Edge, Edge>();

        // The toolbar and navigation switches: the stand-in shows no toolbar in any case.
        public bool ToolBarIsVisible { get; set; } = true;
        public bool SaveButtonVisible { get; set; } = true;
        public bool UndoRedoButtonsVisible { get; set; } = true;
        public bool ForwardEnabled { get; set; } = true;
        public bool BackwardEnabled { get; set; } = true;
        public bool EdgeInsertButtonVisible { get; set; } = true;
        public bool SaveGraphButtonVisible { get; set; } = true;
        public bool LayoutAlgorithmSettingsButtonVisible { get; set; } = true;
        public bool NavigationVisible { get; set; } = true;

        public Brush OutsideAreaBrush { get; set; } = Brushes.White;

        /// <summary>
        /// The client area of a viewer of the default size.
        /// </summary>
        public Rectangle DisplayRectangle { get; set; } = new Rectangle(0, 0, 800, 600);

        public DrawingGraph Graph
        {
            get => graph;
            set
            {
                graph = value;
                geometryGraph = value == null ? null : Layout(value);
            }
        }

        private GeometryGraph Layout(DrawingGraph g)
        {
            GeometryGraph gg = new GeometryGraph();
            geometryEdges.Clear();
            foreach (DrawingNode node in g.Nodes)
            {
                ICurve boundary = node.NodeBoundaryDelegate?.Invoke(node)
                    ?? CurveFactory.CreateRectangle(Math.Max(10, node.Label.Width + 8), Math.Max(10, node.Label.Height + 8), new Microsoft.Msagl.Core.Geometry.Point());
                Node geometryNode = node.GeometryNode ?? new Node();
                geometryNode.BoundaryCurve = boundary;
                geometryNode.UserData = node;
                node.GeometryNode = geometryNode;
                gg.Nodes.Add(geometryNode);
            }
            foreach (Microsoft.Msagl.Drawing.Edge edge in g.Edges)
            {
                Edge geometryEdge = new Edge(edge.SourceNode.GeometryNode, edge.TargetNode.GeometryNode) { UserData = edge };
                if (edge.Attr.ArrowheadAtTarget != Microsoft.Msagl.Drawing.ArrowStyle.None)
                    geometryEdge.EdgeGeometry.TargetArrowhead = new Arrowhead();
                geometryEdges[edge] = geometryEdge;
                gg.Edges.Add(geometryEdge);
            }

            var settings = g.LayoutAlgorithmSettings;
            foreach ((DrawingNode upper, DrawingNode lower) in g.LayerConstraints.UpDownConstraints)
                settings.AddUpDownConstraint(upper.GeometryNode, lower.GeometryNode);
            LayoutHelpers.CalculateLayout(gg, settings, null);
            return gg;
        }

        /// <summary>
        /// Paints the laid-out graph into targetBounds of the bitmap.
        /// </summary>
        public void DrawToBitmap(Bitmap bitmap, Rectangle targetBounds)
        {
            using (Graphics g = Graphics.FromImage(bitmap))
            {
                g.SmoothingMode = SmoothingMode.AntiAlias;
                g.FillRectangle(OutsideAreaBrush ?? Brushes.White, targetBounds);
                if (geometryGraph == null || geometryGraph.Nodes.Count == 0)
                    return;

                var box = geometryGraph.BoundingBox;
                double scale = Math.Min((targetBounds.Width - 2 * Margin) / Math.Max(1, box.Width), (targetBounds.Height - 2 * Margin) / Math.Max(1, box.Height));
                float dx = (float)(targetBounds.Left + (targetBounds.Width - box.Width * scale) / 2 - box.Left * scale);
                float dy = (float)(targetBounds.Top + (targetBounds.Height - box.Height * scale) / 2 + box.Top * scale);
                // MSAGL's Y axis points up, as in the viewer's transform.
                g.Transform = new Matrix((float)scale, 0, 0, (float)-scale, dx, dy);

                foreach (Microsoft.Msagl.Drawing.Edge edge in graph.Edges)
                {
                    if (edge.DrawEdgeDelegate != null && edge.DrawEdgeDelegate(edge, g))
                        continue;
                    DrawEdge(g, edge, geometryEdges[edge], scale);
                }
                foreach (DrawingNode node in graph.Nodes)
                {
                    if (node.DrawNodeDelegate != null && node.DrawNodeDelegate(node, g))
                        continue;
                    DrawNode(g, node, scale);
                }
            }
        }

        private static System.Drawing.Color ToColor(DrawingColor c) => System.Drawing.Color.FromArgb(c.A, c.R, c.G, c.B);

        private static PointF[] Flatten(ICurve curve)
        {
            const int steps = 48;
            return Enumerable.Range(0, steps + 1)
                .Select(i => curve[curve.ParStart + (curve.ParEnd - curve.ParStart) * i / steps])
                .Select(p => new PointF((float)p.X, (float)p.Y)).ToArray();
        }

        private static void DrawEdge(Graphics g, Microsoft.Msagl.Drawing.Edge edge, Edge geometryEdge, double scale)
        {
            using (Pen pen = new Pen(ToColor(edge.Attr.Color), (float)(1.5 / scale)))
            {
                ICurve curve = geometryEdge.Curve;
                if (curve != null)
                    g.DrawLines(pen, Flatten(curve));
                Arrowhead arrow = geometryEdge.EdgeGeometry.TargetArrowhead;
                if (arrow != null && curve != null)
                {
                    var end = curve.End;
                    var tip = arrow.TipPosition;
                    var dir = tip - end;
                    var side = new Microsoft.Msagl.Core.Geometry.Point(-dir.Y, dir.X) * 0.4;
                    using (Brush brush = new SolidBrush(pen.Color))
                    {
                        g.FillPolygon(brush, new[] { new PointF((float)tip.X, (float)tip.Y), new PointF((float)(end.X + side.X), (float)(end.Y + side.Y)), new PointF((float)(end.X - side.X), (float)(end.Y - side.Y)) });
                    }
                }
            }
        }

        private static void DrawNode(Graphics g, DrawingNode node, double scale)
        {
            Node geometryNode = node.GeometryNode;
            PointF[] outline = Flatten(geometryNode.BoundaryCurve);
            if (node.Attr.FillColor.A > 0)
            {
                using (Brush fill = new SolidBrush(ToColor(node.Attr.FillColor)))
                    g.FillPolygon(fill, outline);
            }
            if (node.Attr.Color.A > 0)
            {
                using (Pen pen = new Pen(ToColor(node.Attr.Color), (float)(node.Attr.LineWidth / scale)))
                    g.DrawPolygon(pen, outline);
            }
            if (!string.IsNullOrEmpty(node.Label.Text))
            {
                GraphicsState state = g.Save();
                // The label is drawn upright about the node centre.
                g.TranslateTransform((float)geometryNode.Center.X, (float)geometryNode.Center.Y);
                g.ScaleTransform(1, -1);
                using (Font font = new Font(node.Label.FontName ?? "Arial", (float)node.Label.FontSize, (FontStyle)(int)node.Label.FontStyle, GraphicsUnit.Pixel))
                using (StringFormat format = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center })
                {
                    g.DrawString(node.Label.Text, font, Brushes.Black, new PointF(0, 0), format);
                }
                g.Restore(state);
            }
        }
    }
}
