using Microsoft.Msagl.Core.Geometry.Curves;
using Microsoft.Msagl.Drawing;
using Microsoft.Msagl.Layout.Layered;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;

namespace QuareTro;


/// <summary>
/// Renders <see cref="RecoverySystem"/> instances to images.
/// </summary>
public static class RsRenderer2D
{

    /// <summary>
    /// Use to render 2D graph diagram using MSAGL to Image object.
    /// </summary>
    /// <param name="rss">Recovery system(s) instance</param>
    /// <returns>A collection where each rendered Image tupled with RS's Guid id.</returns>
    public static IDictionary<Guid, Image> RenderRecoverySystemsGraph(params RecoverySystem[] rss)
    {
        // Keyed by system id, so a repeated id keeps only the last image; an empty argument list
        // gives an empty dictionary.
        Dictionary<Guid, Image> imgs = new(rss.Length);


        foreach (RecoverySystem rs in rss)
        {
            // create instance of graph
            RecoverySystemGraphBuilder graph = new(rs, "Segoe UI", 12d);

            dynamic viewer = CreateGraphViewer(graph.Graph);
            imgs[rs.Id] = RenderGraphToGDIImage(viewer);
        }

        return imgs;
    }


    /// <summary>
    /// Create graph viewer for GDI image rendering.
    /// </summary>
    /// <param name="graph">Graph shown by the viewer</param>
    /// <returns>A dynamic instance of GViewer; throws if the library is not referenced in project</returns>
    public static dynamic CreateGraphViewer(Graph graph)
    {
        // build graphviewer
        var type = Type.GetType("Microsoft.Msagl.GraphViewerGdi.GViewer, Microsoft.Msagl.GraphViewerGDI", true);
        // The viewer type is resolved by name at runtime, so this assembly needs no compile-time
        // reference to the GDI viewer; a missing assembly throws here.
        dynamic viewer = Activator.CreateInstance(type);

        viewer.ToolBarIsVisible = false;
        viewer.SaveButtonVisible = false;
        viewer.UndoRedoButtonsVisible = false;
        viewer.ForwardEnabled = false;
        viewer.BackwardEnabled = false;
        viewer.EdgeInsertButtonVisible = false;
        viewer.SaveGraphButtonVisible = false;
        viewer.LayoutAlgorithmSettingsButtonVisible = false;
        viewer.NavigationVisible = false; //zoom0,zoom-,zoom+,arrow
        // Any area outside the graph is painted white in the bitmap.
        viewer.OutsideAreaBrush = Brushes.White;
        // The graph is assigned after the toolbar and navigation are hidden, so they never appear
        // on the control that gets drawn.
        viewer.Graph = graph;
        

        return viewer;
    }


    /// <summary>
    /// Render a MSAGL graph viewer to an Image object using GViewerGDI assembly.
    /// <note>GViewerGDI assembly must be referenced in your project manually by NuGet</note>
    /// </summary>
    /// <param name="viewer">Graph viewer holding the graph</param>
    /// <returns>The rendered bitmap</returns>
    public static Image RenderGraphToGDIImage(dynamic viewer)
    {
        // The viewer's display rectangle sets both the bitmap size and the draw area, so the image
        // matches the viewer's current client area rather than the graph's own bounds.
        Rectangle size = viewer.DisplayRectangle;

        // Create GDI bitmap
        Bitmap img = new(size.Width, size.Height);
        using MemoryStream stream = new(16384);

        viewer.DrawToBitmap(img, size);
        img.Save(stream, System.Drawing.Imaging.ImageFormat.Bmp);

        return img;
    }

}
