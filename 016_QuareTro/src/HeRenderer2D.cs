/*
 * Renders a 2D side view and front view of a heat exchanger onto a SkiaSharp surface. The canvas
 * is scaled once, so every coordinate in this class is written in a fixed 3400 x 1500 source
 * space. Render calls DrawComponents, whose Draw* methods choose embedded bitmaps, tint colours
 * and positions from the inputs and only enqueue closures tagged with a z-index; nothing reaches
 * the canvas until Render sorts that list and runs it. Each part is tinted by multiplying its
 * bitmap by its material colour. The dimension quotes are enqueued last at z-index 200 and size
 * their extension lines by raycasting the already painted pixels for those exact colours. Decoded
 * bitmaps and the flip and rotate caches are static and shared by all instances, while the
 * surface, canvas and draw-call list belong to one renderer, and SaveToFile and ToBitmap only
 * snapshot what the surface currently holds.
 */
using AlvaNix;
using Renneren;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace QuareTro
{
    public class HeRenderer2D
    {
        /// <summary>
        /// Width and height of the space that every layout constant and quote is written in. The
        /// constructor scales the canvas by the real image size divided by these values. For
        /// example, a 1700 x 750 image gets scale 0.5, so a bitmap placed at (460, 250) is drawn at
        /// source (460, 300) after GLOBAL_OFFSET_Y and lands on pixel (230, 150).
        /// </summary>
        private const float SOURCE_IMAGE_WIDTH = 3400f;
        private const float SOURCE_IMAGE_HEIGHT = 1500f;
        /// <summary>
        /// Shift added to every x and y inside DrawBitmap, DrawNinePatchBitmap and DrawQuote.
        /// Raycast adds it again before scaling and subtracts it from its hit point. Callers
        /// therefore always pass unshifted layout coordinates, and ray lengths come back in that
        /// same space.
        /// </summary>
        private const float GLOBAL_OFFSET_X = 0f;
        private const float GLOBAL_OFFSET_Y = 50f;
        /// <summary>
        /// Left edge of the side-view headers on the left side. The left inlet and outlet OD quote
        /// anchors, the left M quote start and the left vertical-up pipe are all measured from this
        /// x.
        /// </summary>
        private const float LEFT_HEADERS_X = 185f;
        /// <summary>
        /// Left edge of the side-view headers on the right side. It positions the right-hand
        /// headers, the right OD anchors d and e in QuoteContext, and the right end of the M quote.
        /// </summary>
        private const float RIGHT_HEADERS_X = 1980f;
        /// <summary>
        /// Only the starting capacity of the draw-call list; the list grows past it when a render
        /// enqueues more calls.
        /// </summary>
        private const int DRAW_CALLS_INITIAL_CAPACITY = 128;
        private const int PNG_ENCODE_QUALITY = 90;
        /// <summary>
        /// Alpha given to cover plate tints. The colour matrix multiplies bitmap alpha by 128/255,
        /// so plates let the parts behind them show through. Raycast has to compose this
        /// translucent tint over white to know which pixel colour a ray will actually meet.
        /// </summary>
        private const byte COVER_PLATES_ALPHA = 128;
        /// <summary>
        /// Alpha given to cover box tints. Raycast composes it over the white background in the
        /// same way as the cover plate alpha before comparing pixels.
        /// </summary>
        private const byte COVER_BOXES_ALPHA = 192;

        /// <summary>
        /// Manifest resource prefix; each bitmap's dotted path is appended to it.
        /// GetManifestResourceStream returns null for a name that is not embedded in the assembly.
        /// </summary>
        private const string EMBEDDED_IMAGES_PATH = "QuareTro.Resources.Images.HePreview2D.";

        /// <summary>
        /// Resources are read from the assembly that contains this class.
        /// </summary>
        private static readonly Assembly ASSEMBLY = Assembly.GetExecutingAssembly();
        /// <summary>
        /// Used by Clear, and used as the backdrop that Raycast and ComposeOver blend translucent
        /// hit colours onto. Changing it changes which pixel colours the quotes can detect.
        /// </summary>
        private static readonly SKColor BG_COLOR = SKColors.White;

        /// <summary>
        /// Maps each material to the tint multiplied into its bitmaps, and to the colour that
        /// raycasts look for. Every material the inputs can carry must have a key, because the
        /// indexer throws KeyNotFoundException otherwise. MaterialType.Undefined has no entry; the
        /// connection and distributor methods return before looking it up. Materials that share a
        /// colour cannot be told apart by a ray.
        /// </summary>
        private static readonly Dictionary<MaterialType, SKColor> MATERIALS_COLOR_MAP = new Dictionary<MaterialType, SKColor>
        {
            { MaterialType.None, SKColors.Red },
            { MaterialType.Other, SKColors.Red },
            { MaterialType.SteelCalibre_5_6, SKColors.Peru },
            { MaterialType.SteelCalibre_5_6_Galvanized_Stove, SKColors.PaleVioletRed },
            { MaterialType.Steel_9_10, SKColors.SaddleBrown },
            { MaterialType.Aluminium_0_3, SKColors.LightGray },
            { MaterialType.Aluminium_0_6, SKColors.DarkGray },
            { MaterialType.Aluminium_9_10, SKColors.LightSlateGray },
            { MaterialType.Copper_0_3, SKColors.SteelBlue },
            { MaterialType.Copper_Tin_08_2, SKColors.LightSteelBlue },
            { MaterialType.Copper_Zinc_3_6, SKColors.PaleTurquoise },
            { MaterialType.Copper_Zinc_2_6, SKColors.SkyBlue },
            { MaterialType.Stainless_Steel_AISI_304, SKColors.Indigo },
            { MaterialType.Stainless_Steel_AISI_316, SKColors.Orange },
            { MaterialType.Stainless_Steel_AISI_316L, SKColors.Brown },
            { MaterialType.Stainless_Steel_AISI_439, SKColors.Tan },
            { MaterialType.Stainless_Steel_AISI_441, SKColors.LightSeaGreen },
            { MaterialType.Plastic, SKColors.LightCyan },
            { MaterialType.Zinc_Plated_Steel, SKColors.Silver },
            { MaterialType.Copper_Zinc_2_6_Galvanized, SKColors.DodgerBlue },
            { MaterialType.Galvanized_Steel, SKColors.Goldenrod },
            // The materials of the reference data, in the colour of their namesake above.
            { MaterialType.Copper, SKColors.SteelBlue },
            { MaterialType.Aluminum, SKColors.LightGray },
            { MaterialType.AlMg, SKColors.DarkGray },
            { MaterialType.GalvanizedSteel, SKColors.Goldenrod },
            { MaterialType.CarbonSteel, SKColors.SaddleBrown },
            { MaterialType.SS304L, SKColors.Indigo },
            { MaterialType.AISI304, SKColors.Indigo },
            { MaterialType.SS316L, SKColors.Brown },
            { MaterialType.Polymer, SKColors.LightCyan }
        };

        /// <summary>
        /// Side-view bitmap for each connection end type. Keys that name the same resource still
        /// decode it separately, so their bitmaps are distinct objects, and the flip and rotate
        /// caches keep a separate entry for each. ConnectionEndType.__ has an image, but every
        /// caller treats __ as "no connection end" and draws nothing for it.
        /// </summary>
        private static readonly Dictionary<ConnectionEndType, SKBitmap> SIDE_CONN_ENDS_MAP = new Dictionary<ConnectionEndType, SKBitmap>
        {
            { ConnectionEndType.DN25_Dn40_ansi_1IN, SKBitmap.Decode(ASSEMBLY.GetManifestResourceStream(EMBEDDED_IMAGES_PATH + "HeadersSide.ConnectionEndsSide.WeldingNeckFlange.png")) },
            { ConnectionEndType.DN25_Dn80_ansi_1_1_2IN, SKBitmap.Decode(ASSEMBLY.GetManifestResourceStream(EMBEDDED_IMAGES_PATH + "HeadersSide.ConnectionEndsSide.WeldingNeckFlange.png")) },
            { ConnectionEndType.DN50_and_layer_2IN, SKBitmap.Decode(ASSEMBLY.GetManifestResourceStream(EMBEDDED_IMAGES_PATH + "HeadersSide.ConnectionEndsSide.PlainFlange.png")) },
            { ConnectionEndType.DN100_and_larger_4IN, SKBitmap.Decode(ASSEMBLY.GetManifestResourceStream(EMBEDDED_IMAGES_PATH + "HeadersSide.ConnectionEndsSide.PlainFlange.png")) },
            { ConnectionEndType.GAS_ISO_228_G1, SKBitmap.Decode(ASSEMBLY.GetManifestResourceStream(EMBEDDED_IMAGES_PATH + "HeadersSide.ConnectionEndsSide.PlainEnd.png")) },
            { ConnectionEndType.GAS_ISO_228_G1_1_4, SKBitmap.Decode(ASSEMBLY.GetManifestResourceStream(EMBEDDED_IMAGES_PATH + "HeadersSide.ConnectionEndsSide.PlainEnd.png")) },
            { ConnectionEndType.GAS_ISO_228_G3_4, SKBitmap.Decode(ASSEMBLY.GetManifestResourceStream(EMBEDDED_IMAGES_PATH + "HeadersSide.ConnectionEndsSide.Socket.png")) },
            { ConnectionEndType.GAS_ISO_228_G1_1_2, SKBitmap.Decode(ASSEMBLY.GetManifestResourceStream(EMBEDDED_IMAGES_PATH + "HeadersSide.ConnectionEndsSide.Socket.png")) },
            { ConnectionEndType.GAS_ISO_228_G2, SKBitmap.Decode(ASSEMBLY.GetManifestResourceStream(EMBEDDED_IMAGES_PATH + "HeadersSide.ConnectionEndsSide.Socket.png")) },
            { ConnectionEndType.GAS_ISO_228_G2_1_2, SKBitmap.Decode(ASSEMBLY.GetManifestResourceStream(EMBEDDED_IMAGES_PATH + "HeadersSide.ConnectionEndsSide.Socket.png")) },
            { ConnectionEndType.DN_33_7, SKBitmap.Decode(ASSEMBLY.GetManifestResourceStream(EMBEDDED_IMAGES_PATH + "HeadersSide.ConnectionEndsSide.GroovedConnectionEnd.png")) },
            { ConnectionEndType.Other, SKBitmap.Decode(ASSEMBLY.GetManifestResourceStream(EMBEDDED_IMAGES_PATH + "HeadersSide.ConnectionEndsSide.Custom.png")) },
            { ConnectionEndType.__, SKBitmap.Decode(ASSEMBLY.GetManifestResourceStream(EMBEDDED_IMAGES_PATH + "HeadersSide.ConnectionEndsSide.None.png")) }
        };

        /// <summary>
        /// DripTrayType.None has no key here, so DrawDripTraySide's TryGetValue returns without
        /// drawing. None1, None2 and None3 draw the standard tray image.
        /// </summary>
        private static readonly Dictionary<DripTrayType, SKBitmap> SIDE_DRIP_TRAYS_MAP = new Dictionary<DripTrayType, SKBitmap>
        {
            { DripTrayType.Standard, SKBitmap.Decode(ASSEMBLY.GetManifestResourceStream(EMBEDDED_IMAGES_PATH + "FrameSide.DripTraySide.DripTraySide.png")) },
            { DripTrayType.Sloped, SKBitmap.Decode(ASSEMBLY.GetManifestResourceStream(EMBEDDED_IMAGES_PATH + "FrameSide.DripTraySide.SlopedTraySide.png")) },
            { DripTrayType.None1, SKBitmap.Decode(ASSEMBLY.GetManifestResourceStream(EMBEDDED_IMAGES_PATH + "FrameSide.DripTraySide.DripTraySide.png")) },
            { DripTrayType.None2, SKBitmap.Decode(ASSEMBLY.GetManifestResourceStream(EMBEDDED_IMAGES_PATH + "FrameSide.DripTraySide.DripTraySide.png")) },
            { DripTrayType.None3, SKBitmap.Decode(ASSEMBLY.GetManifestResourceStream(EMBEDDED_IMAGES_PATH + "FrameSide.DripTraySide.DripTraySide.png")) }
        };
        /// <summary>
        /// Five horizontal slices per tray type, given to Draw5HPartsBitmap in this order: left
        /// border, left stretch, centre, right stretch, right border. The sixth value is how far
        /// the tray overhangs the front frame on each side. None maps to null slices and a zero
        /// offset. QuoteContext reads DepthOffset through the indexer for whatever type the inputs
        /// carry, so every DripTrayType needs a key.
        /// </summary>
        private static readonly Dictionary<DripTrayType, (SKBitmap Sx, SKBitmap Ct1, SKBitmap Ct2, SKBitmap Ct3, SKBitmap Dx, float DepthOffset)>
            FRONT_DRIP_TRAYS_MAP = new Dictionary<DripTrayType, (SKBitmap, SKBitmap, SKBitmap, SKBitmap, SKBitmap, float)>
        {
            { DripTrayType.None, (null, null, null, null, null, 0f) },
            { DripTrayType.Standard, ( SKBitmap.Decode(ASSEMBLY.GetManifestResourceStream(EMBEDDED_IMAGES_PATH + "FrameFront.DripTrayFront.DripTrayFrontSx.png")),
                                       SKBitmap.Decode(ASSEMBLY.GetManifestResourceStream(EMBEDDED_IMAGES_PATH + "FrameFront.DripTrayFront.DripTrayFrontCt1.png")),
                                       SKBitmap.Decode(ASSEMBLY.GetManifestResourceStream(EMBEDDED_IMAGES_PATH + "FrameFront.DripTrayFront.DripTrayFrontCt2.png")),
                                       SKBitmap.Decode(ASSEMBLY.GetManifestResourceStream(EMBEDDED_IMAGES_PATH + "FrameFront.DripTrayFront.DripTrayFrontCt3.png")),
                                       SKBitmap.Decode(ASSEMBLY.GetManifestResourceStream(EMBEDDED_IMAGES_PATH + "FrameFront.DripTrayFront.DripTrayFrontDx.png")),
                                       10f) },
            { DripTrayType.Sloped, ( SKBitmap.Decode(ASSEMBLY.GetManifestResourceStream(EMBEDDED_IMAGES_PATH + "FrameFront.SlopedTrayFront.SlopedTrayFrontSx.png")),
                                       SKBitmap.Decode(ASSEMBLY.GetManifestResourceStream(EMBEDDED_IMAGES_PATH + "FrameFront.SlopedTrayFront.SlopedTrayFrontCt1.png")),
                                       SKBitmap.Decode(ASSEMBLY.GetManifestResourceStream(EMBEDDED_IMAGES_PATH + "FrameFront.SlopedTrayFront.SlopedTrayFrontCt2.png")),
                                       SKBitmap.Decode(ASSEMBLY.GetManifestResourceStream(EMBEDDED_IMAGES_PATH + "FrameFront.SlopedTrayFront.SlopedTrayFrontCt3.png")),
                                       SKBitmap.Decode(ASSEMBLY.GetManifestResourceStream(EMBEDDED_IMAGES_PATH + "FrameFront.SlopedTrayFront.SlopedTrayFrontDx.png")),
                                       0f) },
            { DripTrayType.None1, ( SKBitmap.Decode(ASSEMBLY.GetManifestResourceStream(EMBEDDED_IMAGES_PATH + "FrameFront.DripTrayFront.DripTrayFrontSx.png")),
                                       SKBitmap.Decode(ASSEMBLY.GetManifestResourceStream(EMBEDDED_IMAGES_PATH + "FrameFront.DripTrayFront.DripTrayFrontCt1.png")),
                                       SKBitmap.Decode(ASSEMBLY.GetManifestResourceStream(EMBEDDED_IMAGES_PATH + "FrameFront.DripTrayFront.DripTrayFrontCt2.png")),
                                       SKBitmap.Decode(ASSEMBLY.GetManifestResourceStream(EMBEDDED_IMAGES_PATH + "FrameFront.DripTrayFront.DripTrayFrontCt3.png")),
                                       SKBitmap.Decode(ASSEMBLY.GetManifestResourceStream(EMBEDDED_IMAGES_PATH + "FrameFront.DripTrayFront.DripTrayFrontDx.png")),
                                       10f) },
            { DripTrayType.None2, ( SKBitmap.Decode(ASSEMBLY.GetManifestResourceStream(EMBEDDED_IMAGES_PATH + "FrameFront.DripTrayFront.DripTrayFrontSx.png")),
                                       SKBitmap.Decode(ASSEMBLY.GetManifestResourceStream(EMBEDDED_IMAGES_PATH + "FrameFront.DripTrayFront.DripTrayFrontCt1.png")),
                                       SKBitmap.Decode(ASSEMBLY.GetManifestResourceStream(EMBEDDED_IMAGES_PATH + "FrameFront.DripTrayFront.DripTrayFrontCt2.png")),
                                       SKBitmap.Decode(ASSEMBLY.GetManifestResourceStream(EMBEDDED_IMAGES_PATH + "FrameFront.DripTrayFront.DripTrayFrontCt3.png")),
                                       SKBitmap.Decode(ASSEMBLY.GetManifestResourceStream(EMBEDDED_IMAGES_PATH + "FrameFront.DripTrayFront.DripTrayFrontDx.png")),
                                       10f) },
            { DripTrayType.None3, ( SKBitmap.Decode(ASSEMBLY.GetManifestResourceStream(EMBEDDED_IMAGES_PATH + "FrameFront.DripTrayFront.DripTrayFrontSx.png")),
                                       SKBitmap.Decode(ASSEMBLY.GetManifestResourceStream(EMBEDDED_IMAGES_PATH + "FrameFront.DripTrayFront.DripTrayFrontCt1.png")),
                                       SKBitmap.Decode(ASSEMBLY.GetManifestResourceStream(EMBEDDED_IMAGES_PATH + "FrameFront.DripTrayFront.DripTrayFrontCt2.png")),
                                       SKBitmap.Decode(ASSEMBLY.GetManifestResourceStream(EMBEDDED_IMAGES_PATH + "FrameFront.DripTrayFront.DripTrayFrontCt3.png")),
                                       SKBitmap.Decode(ASSEMBLY.GetManifestResourceStream(EMBEDDED_IMAGES_PATH + "FrameFront.DripTrayFront.DripTrayFrontDx.png")),
                                       10f) }
        };

        /// <summary>
        /// Besides being the external front frame image, its height sets the front frame height for
        /// internal plates too, and marks the frame bottom used by the Y and Y2 quotes.
        /// </summary>
        private static readonly SKBitmap FRONT_FRAME_EXT_PLATES = SKBitmap.Decode(ASSEMBLY.GetManifestResourceStream(EMBEDDED_IMAGES_PATH + "FrameFront.ExtPlates.png"));
        private static readonly SKBitmap FRONT_FRAME_INT_PLATES = SKBitmap.Decode(ASSEMBLY.GetManifestResourceStream(EMBEDDED_IMAGES_PATH + "FrameFront.IntPlates.png"));
        private static readonly SKBitmap SIDE_FRAME_EXT_PLATES = SKBitmap.Decode(ASSEMBLY.GetManifestResourceStream(EMBEDDED_IMAGES_PATH + "FrameSide.Frames.StraightExternalPlates.png"));
        private static readonly SKBitmap SIDE_FRAME_INT_PLATES = SKBitmap.Decode(ASSEMBLY.GetManifestResourceStream(EMBEDDED_IMAGES_PATH + "FrameSide.Frames.StraightInternalPlates.png"));
        private static readonly SKBitmap SIDE_FRAME_EXT_SLOPED_PLATES = SKBitmap.Decode(ASSEMBLY.GetManifestResourceStream(EMBEDDED_IMAGES_PATH + "FrameSide.Frames.SlopedExternalPlates.png"));
        private static readonly SKBitmap SIDE_FRAME_INT_SLOPED_PLATES = SKBitmap.Decode(ASSEMBLY.GetManifestResourceStream(EMBEDDED_IMAGES_PATH + "FrameSide.Frames.SlopedInternalPlates.png"));
        private static readonly SKBitmap SIDE_COVER_BOX_HEADERS = SKBitmap.Decode(ASSEMBLY.GetManifestResourceStream(EMBEDDED_IMAGES_PATH + "FrameSide.CoverBoxSide.png"));
        private static readonly SKBitmap SIDE_COVER_BOX_BENDS = SKBitmap.Decode(ASSEMBLY.GetManifestResourceStream(EMBEDDED_IMAGES_PATH + "FrameSide.CoverBoxBendsSide.png"));
        private static readonly SKBitmap SIDE_COVER_PLATE_SIDE = SKBitmap.Decode(ASSEMBLY.GetManifestResourceStream(EMBEDDED_IMAGES_PATH + "FrameSide.CoverPlateSide.png"));
        /// <summary>
        /// FRONT_HEADER.Width is the unit of front-view column spacing. GetFrontFrameWidth, header
        /// columns, distributor columns and the X quotes all step by ARROW_WINGS_LEN + this width +
        /// ARROW_WINGS_LEN.
        /// </summary>
        private static readonly SKBitmap FRONT_HEADER = SKBitmap.Decode(ASSEMBLY.GetManifestResourceStream(EMBEDDED_IMAGES_PATH + "HeadersFront.PipeFront.png"));
        private static readonly SKBitmap FRONT_HEADER_2 = SKBitmap.Decode(ASSEMBLY.GetManifestResourceStream(EMBEDDED_IMAGES_PATH + "HeadersFront.PipeFront2.png"));
        private static readonly SKBitmap FRONT_HEADER_STRAIGHT = SKBitmap.Decode(ASSEMBLY.GetManifestResourceStream(EMBEDDED_IMAGES_PATH + "HeadersFront.HeaderFrontHorizontalPipe.png"));
        private static readonly SKBitmap FRONT_HEADER_STRAIGHT_2 = SKBitmap.Decode(ASSEMBLY.GetManifestResourceStream(EMBEDDED_IMAGES_PATH + "HeadersFront.HeaderFrontHorizontalPipe2.png"));
        /// <summary>
        /// Its width sets the side header size on both sides. In QuoteContext it also sets how far
        /// right of RIGHT_HEADERS_X the right-hand OD anchors d and e sit.
        /// </summary>
        private static readonly SKBitmap SIDE_HEADER = SKBitmap.Decode(ASSEMBLY.GetManifestResourceStream(EMBEDDED_IMAGES_PATH + "HeadersSide.PipeSide.png"));
        private static readonly SKBitmap SIDE_HEADER_2 = SKBitmap.Decode(ASSEMBLY.GetManifestResourceStream(EMBEDDED_IMAGES_PATH + "HeadersSide.PipeSide2.png"));
        private static readonly SKBitmap PIPE_SIDE_CENTER = SKBitmap.Decode(ASSEMBLY.GetManifestResourceStream(EMBEDDED_IMAGES_PATH + "HeadersSide.PipeSideCenter.png"));
        private static readonly SKBitmap VERTICAL_PIPE_SIDE = SKBitmap.Decode(ASSEMBLY.GetManifestResourceStream(EMBEDDED_IMAGES_PATH + "HeadersSide.VerticalPipeSide.png"));
        /// <summary>
        /// Holds the same object as VERTICAL_PIPE_SIDE, so flips or rotations of either name share
        /// their cache entries.
        /// </summary>
        private static readonly SKBitmap FRONT_HEADER_VERTICAL = VERTICAL_PIPE_SIDE;
        private static readonly SKBitmap DEFROST_RESISTORS_HORIZONTAL = SKBitmap.Decode(ASSEMBLY.GetManifestResourceStream(EMBEDDED_IMAGES_PATH + "DefrostResistors.HorizontalDefrostResistor.png"));
        private static readonly SKBitmap DEFROST_RESISTORS_VERTICAL = SKBitmap.Decode(ASSEMBLY.GetManifestResourceStream(EMBEDDED_IMAGES_PATH + "DefrostResistors.VerticalDefrostResistor.png"));
        private static readonly SKBitmap DEFROST_RESISTORS_SLOPED = SKBitmap.Decode(ASSEMBLY.GetManifestResourceStream(EMBEDDED_IMAGES_PATH + "DefrostResistors.SlopedDefrostResistor.png"));
        private static readonly SKBitmap FINS_HORIZONTAL = SKBitmap.Decode(ASSEMBLY.GetManifestResourceStream(EMBEDDED_IMAGES_PATH + "Fins.HorizontalFins.png"));
        private static readonly SKBitmap FINS_VERTICAL = SKBitmap.Decode(ASSEMBLY.GetManifestResourceStream(EMBEDDED_IMAGES_PATH + "Fins.VerticalFins.png"));
        private static readonly SKBitmap FINS_SLOPED = SKBitmap.Decode(ASSEMBLY.GetManifestResourceStream(EMBEDDED_IMAGES_PATH + "Fins.SlopedFins.png"));
        private static readonly SKBitmap TUBES_HORIZONTAL = SKBitmap.Decode(ASSEMBLY.GetManifestResourceStream(EMBEDDED_IMAGES_PATH + "Tubes.HorizontalTubes.png"));
        private static readonly SKBitmap TUBES_VERTICAL = SKBitmap.Decode(ASSEMBLY.GetManifestResourceStream(EMBEDDED_IMAGES_PATH + "Tubes.VerticalTubes.png"));
        private static readonly SKBitmap TUBES_SLOPED = SKBitmap.Decode(ASSEMBLY.GetManifestResourceStream(EMBEDDED_IMAGES_PATH + "Tubes.SlopedTubes.png"));
        private static readonly SKBitmap HORIZONTAL_SUPPORTS = SKBitmap.Decode(ASSEMBLY.GetManifestResourceStream(EMBEDDED_IMAGES_PATH + "FrameSide.IntermediateTraySupport.png"));
        private static readonly SKBitmap VERTICAL_SUPPORTS = SKBitmap.Decode(ASSEMBLY.GetManifestResourceStream(EMBEDDED_IMAGES_PATH + "FrameSide.VerticalSupport.png"));
        private static readonly SKBitmap ANGULAR_SUPPORTS = SKBitmap.Decode(ASSEMBLY.GetManifestResourceStream(EMBEDDED_IMAGES_PATH + "FrameSide.AngularSupports.png"));
        private static readonly SKBitmap HORIZONTAL_PIPE_SIDE = SKBitmap.Decode(ASSEMBLY.GetManifestResourceStream(EMBEDDED_IMAGES_PATH + "HeadersSide.HorizontalPipeSide.png"));
        private static readonly SKBitmap HORIZONTAL_PIPE_SIDE_2 = SKBitmap.Decode(ASSEMBLY.GetManifestResourceStream(EMBEDDED_IMAGES_PATH + "HeadersSide.HorizontalPipeSide2.png"));
        /// <summary>
        /// Its height sets where the sloped layout's return pipe ends. The front return pipe, its
        /// vent and the outlet OD anchor sdx in QuoteContext all follow that height.
        /// </summary>
        private static readonly SKBitmap RETURN_PIPE_SIDE = SKBitmap.Decode(ASSEMBLY.GetManifestResourceStream(EMBEDDED_IMAGES_PATH + "HeadersSide.ReturnPipeSide.png"));
        private static readonly SKBitmap DISTRIBUTOR_SIDE = SKBitmap.Decode(ASSEMBLY.GetManifestResourceStream(EMBEDDED_IMAGES_PATH + "HeadersSide.DistributorSide.png"));
        /// <summary>
        /// Its height feeds QuoteContext.revDistOffsetY, which moves the distributor OD quote down
        /// by this height minus 32.
        /// </summary>
        private static readonly SKBitmap DISTRIBUTOR_FRONT = SKBitmap.Decode(ASSEMBLY.GetManifestResourceStream(EMBEDDED_IMAGES_PATH + "HeadersFront.DistributorFront.png"));
        private static readonly SKBitmap VENT = SKBitmap.Decode(ASSEMBLY.GetManifestResourceStream(EMBEDDED_IMAGES_PATH + "HeadersSide.Vent.png"));
        /// <summary>
        /// Its width is added, together with ARROW_WINGS_LEN, to the front frame width whenever a
        /// drop eliminator is present.
        /// </summary>
        private static readonly SKBitmap FRONT_DROP_ELIMINATOR = SKBitmap.Decode(ASSEMBLY.GetManifestResourceStream(EMBEDDED_IMAGES_PATH + "FrameFront.DropEliminator.png"));
        /// <summary>
        /// Guards the three transform caches. FlipHorizontal, FlipVertical and Rotate hold this
        /// lock while they check and fill their cache, so concurrent renderers build each
        /// transformed bitmap only once.
        /// </summary>
        private static readonly object BITMAP_TRANSFORM_CACHE_LOCK = new object();
        /// <summary>
        /// Keyed by the reference of the source bitmap, not by its content. Entries are never
        /// removed, so each transformed bitmap stays alive for the life of the process.
        /// </summary>
        private static readonly Dictionary<SKBitmap, SKBitmap> FLIP_HORIZONTAL_CACHE = new Dictionary<SKBitmap, SKBitmap>();
        private static readonly Dictionary<SKBitmap, SKBitmap> FLIP_VERTICAL_CACHE = new Dictionary<SKBitmap, SKBitmap>();
        /// <summary>
        /// Keyed by source bitmap and angle in degrees, so rotating the same image by 90 and by -90
        /// makes two entries.
        /// </summary>
        private static readonly Dictionary<(SKBitmap image, float angle), SKBitmap> ROTATE_BITMAP_CACHE = new Dictionary<(SKBitmap, float), SKBitmap>();
        /// <summary>
        /// Face used to measure and draw quote labels. DrawQuote's MeasureText and FontMetrics
        /// depend on whichever typeface this call actually returns.
        /// </summary>
        private static readonly SKTypeface QUOTE_FONT =
            SKTypeface.FromFamilyName("Consolas", SKFontStyleWeight.Normal, SKFontStyleWidth.Normal, SKFontStyleSlant.Upright);

        private static readonly SKPaint QUOTE_PAINT = new SKPaint
        {
            IsAntialias = true,
            FilterQuality = SKFilterQuality.High,
            Color = SKColors.Black,
            StrokeWidth = STROKE_WIDTH,
            TextAlign = SKTextAlign.Left
        };

        /// <summary>
        /// Paints the four arrowhead strokes of each quote; its settings are the same as
        /// QUOTE_PAINT.
        /// </summary>
        private static readonly SKPaint ARROW_PAINT = new SKPaint
        {
            IsAntialias = true,
            FilterQuality = SKFilterQuality.High,
            Color = SKColors.Black,
            StrokeWidth = STROKE_WIDTH,
            TextAlign = SKTextAlign.Left
        };

        /// <summary>
        /// Same size and face as LABEL_PAINT, so the block-character run DrawQuote paints with it
        /// lines up glyph for glyph with the label. Its colour has alpha 0.
        /// </summary>
        private static readonly SKPaint LABEL_BG_PAINT = new SKPaint
        {
            IsAntialias = true,
            FilterQuality = SKFilterQuality.High,
            Color = SKColors.GhostWhite.WithAlpha(0),
            TextSize = LABEL_FONT_SIZE,
            Typeface = QUOTE_FONT,
            TextAlign = SKTextAlign.Left
        };

        /// <summary>
        /// Its text size equals LABEL_FONT_SIZE (80). QuoteContext also uses that value as the
        /// height of one label when it places the OD quote anchors.
        /// </summary>
        private static readonly SKPaint LABEL_PAINT = new SKPaint
        {
            IsAntialias = true,
            FilterQuality = SKFilterQuality.High,
            Color = SKColors.Black,
            TextSize = LABEL_FONT_SIZE,
            Typeface = QUOTE_FONT,
            TextAlign = SKTextAlign.Left
        };

        /// <summary>
        /// Fixed source-space positions. The side view occupies roughly x 185 to 2100, and the
        /// front view starts at x 2550, or at x 2800 in the opposite-inlet layouts.
        /// </summary>
        private static class Layout
        {
            // ---- Origine base ----
            public const float SideOriginX = 460f;
            /// <summary>
            /// Top of the side-view body. Fins, tubes, frame, defrost resistors and the corner
            /// stiffeners are all placed at (460, 250), in some methods written as literals.
            /// </summary>
            public const float SideOriginY = 250f;

            // ---- Geometria lato ----
            public const float SidePlateBendsX = 1840f;
            /// <summary>
            /// Bottom of the B quote and top of the S2 quote; DrawQuoteB and DrawQuoteS2 also write
            /// 1170 as a literal.
            /// </summary>
            public const float SideShoulderBottomY = 1170f;
            /// <summary>
            /// Width over which rotated cover plates and cover boxes are stretched across the side
            /// body when the headers are vertical.
            /// </summary>
            public const float SideCoreWidth = 1500f;
            public const float SideSupportSpanY = 1000f;
            public const float SideSupportSpanX = 1500f;

            // ---- Cover plates / Box ----
            public const float SideExtensionsY = 270f;
            /// <summary>
            /// Left and right x of the side cover plates and cover boxes. The M and D quotes also
            /// end at the left value when any cover is present, and the FTA quote's right end
            /// starts from the right value.
            /// </summary>
            public const float SideLeftExtensionX = 270f;
            public const float SideRightExtensionX = 1960f;

            // ---- Materiali sezioni ----
            public const float SidePatesWidth = 120f;
            /// <summary>
            /// Shoulder heights; the sloped value is 110 taller. DrawQuoteFTB adds that difference
            /// to its bottom end when plates are external and the tubes are sloped.
            /// </summary>
            public const float SideShouldersHeight = 80f;
            public const float SideShouldersSlopedHeight = 190f;

            // ---- Collettori ----
            public const float HeadersStartY = 335f;
            /// <summary>
            /// The same 820 that the connection and distributor methods divide by the
            /// stacked-section count; those methods use the literal 820f, not this constant.
            /// </summary>
            public const float HeadersSpanHeight = 820f;
            /// <summary>
            /// Vertical gap between stacked sections. Row i starts at HeadersStartY + i * (820 /
            /// sections + 10); with 2 sections the rows start at 335 and 755.
            /// </summary>
            public const float StackedGap = 10f;

            // ---- Uscite dritte ----
            public const float HorizontalPipeTopY = 150f;
            /// <summary>
            /// Top y of the upper and lower side pipes drawn when the tubes are vertical. The inlet
            /// and outlet OD anchors for that layout use the same two values.
            /// </summary>
            public const float HorizontalPipeBottomY = 1270f;

            // ---- Teglie pioggia ----
            public const float SideTopStripY = 56f;
            /// <summary>
            /// Y of the top and bottom strips that rotated cover plates and boxes occupy across the
            /// side body when the tubes are vertical.
            /// </summary>
            public const float SideBottomStripY = 1250f;

            // ---- Front header layout ----
            public const float FrontOriginY = 250f;
            public const float FrontHeaderSidePadding = 20f;
            public const float FrontFrameSideMargin = 20f;
            /// <summary>
            /// Taken off the front frame width to size the front cover box.
            /// </summary>
            public const float FrontCoverBoxWidthInset = 20f;
            public const float DropEliminatorExtraPad = 20f;
            /// <summary>
            /// Gap between the drop eliminator's right edge and the front origin plus frame width;
            /// see DrawDropEliminator.
            /// </summary>
            public const float DropEliminatorRightPad = 70f;
            /// <summary>
            /// Extra width given to side headers drawn as tube headers. On the right side the
            /// header also starts this much further left, so its right edge stays where it would
            /// otherwise be.
            /// </summary>
            public const float TubeHeaderDisplacementX = 110f;

            // ---- Vent ----
            public const float VentOffsetX = 50f;

            // ---- Terminali raccordo ----
            public const float ConnectionEndYOffset = 40f;
            /// <summary>
            /// Distance from a header's top or bottom edge to the centre line of its connection.
            /// Connection ends, the Y2 quote and the horizontal pipe connection ends are placed
            /// from it.
            /// </summary>
            public const float ConnectionPipeYOffset = 5f;
            /// <summary>
            /// Extra 5-unit step between a horizontal-layout pipe and the slot edge when the inlet
            /// is at the bottom; it is added on top of ConnectionEndYOffset.
            /// </summary>
            public const float SideConnectionEndFineYOffset = 28f;
            public const float ReturnPipeVentBottomPad = 80f;

            // ---- Connessioni squadrate ----
            public const float SquareFrontVerticalGapX = 40f;
            /// <summary>
            /// Extra gap added to FRONT_HEADER.Width to form the vertical offset between top and
            /// bottom square front connections in non-opposite layouts.
            /// </summary>
            public const float SquareFrontVerticalGapY = 40f;
            public const float SquareFrontSxCenterOffsetX = 0f;
            /// <summary>
            /// Extra height added together with VENT.Height to a longitudinal square side pipe that
            /// carries a vent, so the pipe body reaches the vent.
            /// </summary>
            public const float SquareSideSxVentBodyExtraY = 60f;

            // ---- Distributori ----
            public const float DistributorEndX = 270f;
            public const float DistributorEdgePadding = 0f;

            // ---- Drip tray lato ----
            public const float DripTraySideX = 190f;
            /// <summary>
            /// Top y of the drip tray in both views; the drip tray OD quote starts from here plus
            /// the tray image height.
            /// </summary>
            public const float DripTrayY = 1150f;
            /// <summary>
            /// Side drip tray length before cover box widths are added in DrawDripTraySide.
            /// </summary>
            public const float DripTrayBaseWidth = 1768f;

            // ---- Quote ----
            public const float QuoteArrowClearance = 10f;
            /// <summary>
            /// Added to the label's vertical offset from the quote line in DrawQuote, so the label
            /// sits nearer the line than half a glyph height.
            /// </summary>
            public const float QuoteLabelYOffset = 30f;

            /// <summary>
            /// Returns 2800 for both opposite-inlet layouts and 2550 otherwise. The side vertical
            /// quotes move by the same 250 in GetSideVerticalQuotesBaseX, so the two views keep
            /// their spacing.
            /// </summary>
            public static float GetFrontOriginX(He2DRenderInputs inputs) =>
                (inputs.IsOppositeInletFront || inputs.IsOppositeInletBack) ? 2800f : 2550f;

            /// <summary>
            /// The front frame starts 40 units left of the front origin, leaving room for the
            /// frame's leading ARROW_WINGS_LEN margins.
            /// </summary>
            public static float GetFrontFrameX(He2DRenderInputs inputs) =>
                GetFrontOriginX(inputs) - 40f;

            /// <summary>
            /// Same x as the front frame, so the front cover box and the frame share their left
            /// edge.
            /// </summary>
            public static float GetFrontCoverBoxX(He2DRenderInputs inputs) =>
                GetFrontOriginX(inputs) - 40f;

            /// <summary>
            /// X of the side-view vertical quotes (B, S1, S2, FTB base). It moves right by 250 in
            /// opposite-inlet layouts, matching GetFrontOriginX.
            /// </summary>
            public static float GetSideVerticalQuotesBaseX(He2DRenderInputs inputs) =>
                (inputs.IsOppositeInletFront || inputs.IsOppositeInletBack) ? 2420f : 2170f;
        }

        /// <summary>
        /// Insets for DrawNinePatchBitmap; only the part between them is stretched. For a 100 x 100
        /// image, CoverPlate leaves a stretchable centre from (24, 24) to (76, 76), while the
        /// 24-unit borders keep their size at any target size.
        /// </summary>
        private static class NinePatch
        {
            // Bordi immagine sorgente (right e bottom convertiti in offset da destra/inferiore).
            public static readonly SKRectI CoverPlate = new SKRectI(24, 24, 24, 24);
            public static readonly SKRectI CoverBox = new SKRectI(12, 12, 12, 12);
            public static readonly SKRectI FrontFrameExternalPlates = new SKRectI(17, 7, 17, 7);
            public static readonly SKRectI FrontFrameInternalPlates = new SKRectI(44, 17, 44, 17);
            /// <summary>
            /// Left inset 82 keeps the tray's left end fixed while its length grows to the width
            /// computed in DrawDripTraySide.
            /// </summary>
            public static readonly SKRectI DripTraySide = new SKRectI(82, 4, 5, 4);
            public static readonly SKRectI PipeSideCenter = new SKRectI(36, 5, 36, 5);
            /// <summary>
            /// FrontHeaderTop keeps the top 79 rows unstretched for headers whose connection is on
            /// top. FrontHeaderBottom mirrors it for the vertically flipped bitmap.
            /// </summary>
            public static readonly SKRectI FrontHeaderTop = new SKRectI(5, 79, 5, 4);
            public static readonly SKRectI FrontHeaderBottom = new SKRectI(5, 4, 5, 79);
            /// <summary>
            /// Each side-header inset set matches one flip of SIDE_HEADER: the Right sets swap the
            /// left and right insets for FlipHorizontal, and the Bottom sets swap top and bottom
            /// for FlipVertical.
            /// </summary>
            public static readonly SKRectI SideHeaderTopLeft = new SKRectI(36, 86, 80, 5);
            public static readonly SKRectI SideHeaderBottomLeft = new SKRectI(36, 5, 80, 86);
            public static readonly SKRectI SideHeaderTopRight = new SKRectI(80, 86, 36, 5);
            public static readonly SKRectI SideHeaderBottomRight = new SKRectI(80, 5, 26, 86);
        }

        /// <summary>
        /// Angles for Rotate, Raycast and DrawQuote. Raycast and DrawQuote turn left and right in
        /// opposite senses for the same sign, so vertical quotes pass DEG_90 to the ray and DEG_N90
        /// to the drawing.
        /// </summary>
        private const float DEG_90 = 90f;
        private const float DEG_N90 = -90f;

        /// <summary>
        /// Holds everything the quote methods need. It is computed once per DrawQuotes call, before
        /// any quote is enqueued. Its fields are readonly, so every deferred quote lambda sees the
        /// same values even though they all run later, after the parts are painted.
        /// </summary>
        private sealed class QuoteContext
        {
            // -- Stato --
            public readonly AlvaNix.WpHeadersOrientation who;
            public readonly bool isOppositeInletFront;
            public readonly bool isOppositeInletBack;
            public readonly bool isSlopedTubes;
            public readonly bool isVerticalTubes;
            public readonly bool isSameFacing;
            public readonly bool isTubeHeader;
            public readonly bool hasCoverPlates;
            public readonly bool hasCoverBox;
            public readonly bool has2SidesHeaders;
            public readonly float frameDepth;
            public readonly float leftQuotesOffsetX;
            public readonly float dripTrayOffsetX;
            public readonly double inOd;
            public readonly double outOd;
            public readonly double distOd;
            public readonly string inOdStr;
            public readonly string outOdStr;
            public readonly bool isVerticalUpConnections;
            public readonly float topQuotesOffsetY;
            public readonly double verticalUpOd;
            public readonly string verticalUpOdStr;
            public readonly bool verticalUpODConnectionEndIsCustom;
            public readonly bool verticalUpODOnLeft;
            /// <summary>
            /// Dimension values shown in the X and Y quote labels, copied unchanged from the
            /// inputs.
            /// </summary>
            public readonly double x1;
            public readonly double x;
            public readonly double x2;
            public readonly double y1;
            public readonly double y;
            public readonly double y2;
            public readonly bool isTopInlet;
            public readonly bool hasTopHeaderLeft;
            public readonly bool hasX;
            public readonly bool hasX1;
            public readonly bool hasX2;
            /// <summary>
            /// Total height of the stacked sections; DrawQuoteDistributorOD centres its quote on
            /// half of it.
            /// </summary>
            public readonly float stackedSectionsHeight;
            public readonly float headersHeight;
            /// <summary>
            /// 60 when any connection end is present, otherwise 0. It pushes the left OD anchors
            /// and the M quote ends outward so they clear the connection ends.
            /// </summary>
            public readonly float connEndOffsetX;
            /// <summary>
            /// Length kept between the header edge and the OD quote anchors; it equals
            /// GLOBAL_OFFSET_Y (50).
            /// </summary>
            public readonly float headersQuoteLen;
            /// <summary>
            /// Extra downward shift for the distributor OD quote, set in the constructor.
            /// </summary>
            public readonly float revDistOffsetY;
            public readonly float offsetYForHorizHeaders1;
            public readonly float offsetYForHorizHeaders2;
            public readonly bool isInletBack;
            public readonly bool isOutletBack;
            /// <summary>
            /// Left end of the M quote when it is on the left: 10 units left of LEFT_HEADERS_X, so
            /// 175.
            /// </summary>
            public readonly float leftQuoteMStartX;
            public readonly float leftQuoteMEndX;
            public readonly float ftaQuoteEndX;
            public readonly bool hasDripTray;
            public readonly bool hasYs;
            public readonly bool hasY1;
            public readonly bool hasY2;
            /// <summary>
            /// X of the vertical Y1, Y and Y2 quotes, 250 units to the right of the front frame's
            /// right edge.
            /// </summary>
            public readonly float yAxisX;
            /// <summary>
            /// Top-left anchor of the inlet OD quote; the quote runs from this y down one label
            /// height. Chosen from the b to e points in the constructor.
            /// </summary>
            public readonly SKPoint inletHeaderStart;
            public readonly SKPoint outletHeaderStart;

            // -- Raycast: colori ammessi --
            public readonly SKColor frameHitColor;
            /// <summary>
            /// Exact colours a raycast may stop on. An absent part gets SKColor.Empty (alpha 0),
            /// which Raycast skips.
            /// </summary>
            public readonly SKColor headersHitColor;
            public readonly SKColor distributorsHitColor;
            public readonly SKColor connectionEndsHitColor;
            public readonly SKColor coverPlates1HitColor;
            public readonly SKColor coverPlates2HitColor;
            public readonly SKColor coverBoxesHitColor;
            public readonly SKColor dripTrayHitColor;
            public readonly SKColor[] raycastHitColors;

            // -- Ctor: tutto lo stato "fisso" --
            public QuoteContext(He2DRenderInputs inputs)
            {
                // Reads the inputs once here. The quote lambdas then use these fields, but they
                // still read labels, counts and some flags straight from inputs when they run.
                who = inputs.HeadersOrientation;
                isOppositeInletFront = who == AlvaNix.WpHeadersOrientation.Opposite_2h_inlet_front;
                isOppositeInletBack = who == AlvaNix.WpHeadersOrientation.Opposite_2h_inlet_back;
                isSlopedTubes = who == AlvaNix.WpHeadersOrientation.Sloped;
                isVerticalTubes = who == AlvaNix.WpHeadersOrientation.Vertical;
                isSameFacing = who == AlvaNix.WpHeadersOrientation.SameFacing;

                bool hasAnyConnectionEnd = inputs.HasAnyConnectionEnd;
                hasCoverPlates = inputs.HasCoverPlates;
                hasCoverBox = inputs.CoverBoxType != CoverBoxType.None;
                isTubeHeader = inputs.DrawTubeHeaders;

                inOd = inputs.InletOD;
                outOd = inputs.OutletOD;
                distOd = inputs.DistributorOD;
                x1 = inputs.X1;
                x = inputs.X;
                x2 = inputs.X2;
                y1 = inputs.Y1;
                y = inputs.Y;
                y2 = inputs.Y2;
                headersHeight = inputs.HeadersHeight;
                stackedSectionsHeight = inputs.StackedSectionsHeight;
                headersQuoteLen = GLOBAL_OFFSET_Y;
                // 60 units of room for connection ends, only when the inputs report at least one.
                connEndOffsetX = hasAnyConnectionEnd ? 60 : 0;

                // Origini quota grande laterale per ciascun collettore.
                SKPoint b = new SKPoint(LEFT_HEADERS_X - connEndOffsetX - headersQuoteLen, Layout.HeadersStartY);
                // Left anchors have x = 185 - connEndOffsetX - 50, which is 75 with connection
                // ends and 135 without. b is the top of the headers. c is the bottom of the
                // stacked headers less one label height, so a quote spanning c.Y to c.Y + 80 ends
                // exactly at the stack bottom.
                SKPoint c = new SKPoint(LEFT_HEADERS_X - connEndOffsetX - headersQuoteLen, Layout.HeadersStartY + inputs.StackedSectionsCount * headersHeight - LABEL_FONT_SIZE);
                // Left anchor for the sloped layout's outlet, ending at the bottom of the return
                // pipe.
                SKPoint sdx = new SKPoint(LEFT_HEADERS_X - connEndOffsetX - headersQuoteLen, Layout.HeadersStartY + RETURN_PIPE_SIDE.Height - LABEL_FONT_SIZE);
                // Left anchors on the upper and lower straight pipes used when the tubes are
                // vertical.
                SKPoint inh1 = new SKPoint(LEFT_HEADERS_X - connEndOffsetX - headersQuoteLen, Layout.HorizontalPipeTopY);
                SKPoint outh2 = new SKPoint(LEFT_HEADERS_X - connEndOffsetX - headersQuoteLen, Layout.HorizontalPipeBottomY);
                // Right anchors mirror b and c: x = 1980 + SIDE_HEADER.Width + connEndOffsetX +
                // 50, with d at the top and e at the bottom.
                SKPoint d = new SKPoint(RIGHT_HEADERS_X + SIDE_HEADER.Width + connEndOffsetX + headersQuoteLen, Layout.HeadersStartY);
                SKPoint e = new SKPoint(RIGHT_HEADERS_X + SIDE_HEADER.Width + connEndOffsetX + headersQuoteLen, Layout.HeadersStartY + inputs.StackedSectionsCount * headersHeight - LABEL_FONT_SIZE);

                // Picks where the inlet and outlet OD quotes go. Vertical tubes use the two
                // straight pipes. Sloped tubes use the top left and the return pipe bottom. The
                // opposite layouts pick a corner on each side by YInlet, and all other layouts use
                // the top or bottom left by inlet position.
                if (isVerticalTubes)
                {
                    inletHeaderStart = inh1;
                    outletHeaderStart = outh2;
                }
                else if (isSlopedTubes)
                {
                    inletHeaderStart = b;
                    outletHeaderStart = sdx;
                }
                else if (isOppositeInletFront)
                {
                    // With YInlet 0 the front-inlet layout puts the inlet top left (b) and the
                    // outlet bottom right (e); any other YInlet gives bottom left (c) and top
                    // right (d).
                    inletHeaderStart = inputs.YInlet == 0 ? b : c;
                    outletHeaderStart = inputs.YInlet == 0 ? e : d;
                }
                else if (isOppositeInletBack)
                {
                    // Mirror of the front-inlet case: the inlet is on the right (d or e) and the
                    // outlet on the left (c or b).
                    inletHeaderStart = inputs.YInlet == 0 ? d : e;
                    outletHeaderStart = inputs.YInlet == 0 ? c : b;
                }
                else
                {
                    // A top inlet, or any outdoor condenser, puts the inlet at the top (b) and the
                    // outlet at the bottom (c); otherwise they swap.
                    inletHeaderStart = (inputs.IsTopInlet || inputs.TypeGroup == AlvaNix.HeatExchangerGroup.Condensers_installed_outdoor) ? b : c;
                    outletHeaderStart = (inputs.IsTopInlet || inputs.TypeGroup == AlvaNix.HeatExchangerGroup.Condensers_installed_outdoor) ? c : b;
                }

                // True for the layouts that have headers on both sides of the side view. P2 and S2
                // then show the header plate folder length instead of the bottom bend height.
                has2SidesHeaders = isOppositeInletFront || isOppositeInletBack || isSlopedTubes;
                // Front frame width, recomputed with the same inputs DrawFrameFront uses, so the
                // depth quotes match the drawn frame.
                frameDepth = GetFrontFrameWidth(who, inputs.DropEliminatorType, inputs.InterlacedSectionsCount);
                leftQuotesOffsetX = hasCoverBox ? 250f : 100f;
                // Read through the indexer for every tray type, None included (which gives 0).
                // SDepth then widens by this overhang on each side.
                dripTrayOffsetX = FRONT_DRIP_TRAYS_MAP[inputs.DripTrayType].DepthOffset;

                inOdStr = inputs.InletODText;
                outOdStr = inputs.OutletODText;
                isVerticalUpConnections = inputs.ConnectionsOrientation == ConnectionOrientation.VerticalUp;
                // Vertical-up connections stand above the body, so the top quotes move 90 units up
                // to clear them.
                topQuotesOffsetY = isVerticalUpConnections ? QuoteLayout.VerticalUpTopQuotesOffsetY : 0f;

                // Only one OD label is drawn for vertical-up connections, for the larger of inlet
                // and outlet; a tie goes to the inlet. Its text and custom-end flag come from the
                // same side.
                bool inIsMax = inputs.InletOD >= inputs.OutletOD;
                verticalUpOd = inIsMax ? inputs.InletOD : inputs.OutletOD;
                verticalUpOdStr = inIsMax ? inputs.InletODText : inputs.OutletODText;
                verticalUpODConnectionEndIsCustom = inIsMax ? inputs.InletConnectionEndIsCustom : inputs.OutletConnectionEndIsCustom;
                // Falls back to the rounded number when there is no text; for example 42.6 becomes
                // "43".
                if (string.IsNullOrWhiteSpace(verticalUpOdStr))
                    verticalUpOdStr = Math.Round(verticalUpOd).ToString();

                // The vertical-up OD label sits on the left unless an opposite layout places the
                // larger pipe on the right. In inlet_front the inlet is on the left; in inlet_back
                // it is the outlet.
                if (isOppositeInletFront)
                    verticalUpODOnLeft = inIsMax;
                else if (isOppositeInletBack)
                    verticalUpODOnLeft = !inIsMax;
                else
                    verticalUpODOnLeft = true;

                isTopInlet = inputs.IsTopInlet;
                hasTopHeaderLeft = inputs.HasTopHeaderLeft;

                hasX = inputs.HasX;
                hasX1 = inputs.HasX1;
                hasX2 = inputs.HasX2;

                // Nonzero only for outdoor condensers that either have no inlets or have a nonzero
                // YInlet. In that case the distributor OD quote moves down by
                // DISTRIBUTOR_FRONT.Height - 32; all other cases give 0.
                revDistOffsetY = (inputs.TypeGroup == AlvaNix.HeatExchangerGroup.Condensers_installed_outdoor &&
                    (inputs.InletsCount <= 0 ||
                     (inputs.YInlet != 0 && (inputs.TypeGroup != AlvaNix.HeatExchangerGroup.Condensers_installed_outdoor || inputs.InletsCount != 0)))
                ) ? DISTRIBUTOR_FRONT.Height - 32f : 0f;

                offsetYForHorizHeaders1 = GLOBAL_OFFSET_Y;
                // Vertical tubes raise the top row quotes by 80 units, to clear the upper straight
                // pipe.
                offsetYForHorizHeaders2 = isVerticalTubes ? 80 : 0;

                // The inlet header is on the back (right) side only in inlet_back, and the outlet
                // only in inlet_front. The OD quotes then face left instead of right.
                isInletBack = isOppositeInletBack;
                isOutletBack = isOppositeInletFront;

                // 10 units left of the left headers, so the M quote starts just outside them.
                leftQuoteMStartX = LEFT_HEADERS_X - 10f;

                // Right end of the left M quote and left end of the D quote. It is the cover edge
                // at 270 when any cover exists. Otherwise it is 460 for tube headers or vertical
                // tubes, or 348, minus the side distributor width when a distributor OD is given.
                leftQuoteMEndX = (hasCoverBox || hasCoverPlates)
                    ? Layout.SideLeftExtensionX
                    : ((isTubeHeader || isVerticalTubes ? Layout.SideOriginX : 348f)
                       - (distOd > 0 ? DISTRIBUTOR_SIDE.Width : 0));

                // Right end of FTA: 1960 plus, for two-sided layouts, the cover plate width when
                // covered, else 0 for tube headers or 100. One-sided layouts add only the bends
                // cover box width when a cover box exists.
                ftaQuoteEndX = Layout.SideRightExtensionX + (isOppositeInletFront
                    || isOppositeInletBack
                    || isSlopedTubes ? (hasCoverPlates || hasCoverBox ? SIDE_COVER_PLATE_SIDE.Width : isTubeHeader ? 0 : 100 ) : (hasCoverBox ? SIDE_COVER_BOX_BENDS.Width : 0));

                hasDripTray = inputs.HasDripTray;
                // Vertical-up connections replace the Y chain, so all three Y quotes are turned
                // off for them.
                hasYs = inputs.HasYs && !isVerticalUpConnections;
                hasY1 = inputs.HasY1 && !isVerticalUpConnections;
                hasY2 = inputs.HasY2 && !isVerticalUpConnections;

                // Sits 250 right of the front frame's right edge; the frame width includes the
                // drop eliminator when present.
                yAxisX = Layout.GetFrontFrameX(inputs) + GetFrontFrameWidth(who, inputs.DropEliminatorType, inputs.InterlacedSectionsCount) + QuoteLayout.YAxisOffsetX;

                // — Colori ammessi per raycast —
                frameHitColor = MATERIALS_COLOR_MAP[inputs.ShouldersMaterial];
                // Parts that are absent get SKColor.Empty, so Raycast ignores them instead of
                // matching a colour that is not on screen.
                headersHitColor = inputs.HeadersCount > 0 ? MATERIALS_COLOR_MAP[inputs.HeaderMaterial] : SKColor.Empty;
                distributorsHitColor = inputs.GasCircuitsCount > 0 ? MATERIALS_COLOR_MAP[inputs.DistributorMaterial] : SKColor.Empty;
                connectionEndsHitColor = inputs.HasConnectionEnd ? MATERIALS_COLOR_MAP[inputs.ConnectionEndMaterial] : SKColor.Empty;
                // Kept translucent here; Raycast composes it over white before comparing, matching
                // a single plate lying over background.
                coverPlates1HitColor = hasCoverPlates ? MATERIALS_COLOR_MAP[inputs.CoverPlateMaterial].WithAlpha(COVER_PLATES_ALPHA) : SKColor.Empty;
                // Colour of two overlapping plates over white, already opaque, so Raycast's own
                // ComposeOver leaves it unchanged. With Peru red 205: one layer gives (205*128 +
                // 255*127 + 127)/255 = 230, and a second layer gives (205*128 + 230*127 + 127)/255
                // = 217.
                coverPlates2HitColor = hasCoverPlates ? ComposeOver(coverPlates1HitColor, ComposeOver(coverPlates1HitColor, BG_COLOR)) : SKColor.Empty;
                coverBoxesHitColor = hasCoverBox ? MATERIALS_COLOR_MAP[inputs.CoverBoxMaterial].WithAlpha(COVER_BOXES_ALPHA) : SKColor.Empty;
                dripTrayHitColor = hasDripTray ? MATERIALS_COLOR_MAP[inputs.DripTrayMaterial] : SKColor.Empty;

                // Distinct drops repeats when parts share a material colour, and the filter
                // removes the Empty entries of absent parts.
                raycastHitColors = new[]
                {
                    frameHitColor,
                    headersHitColor,
                    distributorsHitColor,
                    connectionEndsHitColor,
                    coverPlates1HitColor,
                    coverBoxesHitColor,
                    dripTrayHitColor,
                }.Distinct().Where(v => v.Alpha != 0).ToArray();
            }
        }

        /// <summary>
        /// Source-space rows, x positions and lengths used by the quote methods.
        /// </summary>
        private static class QuoteLayout
        {
            public const float VerticalUpFtaLowerOffsetY = 30f;
            /// <summary>
            /// Row of the depth quote S below the front view; P1 and P2 use the row 10 above it.
            /// </summary>
            public const float QuoteSDepthY = 1445f;
            public const float QuoteSY = 1435f;
            /// <summary>
            /// Base row of FTA before the vertical-tubes and vertical-up adjustments; with none of
            /// them the FTA line sits at y 100.
            /// </summary>
            public const float FtaBaseY = 100f;
            /// <summary>
            /// Shared row of A, M, D and the X quotes before the same adjustments.
            /// </summary>
            public const float RowMainY = 200f;
            public const float LeftOffsetXWhenCover = 250f;
            public const float DepthQuoteYOffset = 300f;
            public const float PlateFolderQuoteYOffset = 320f;
            public const float P2StartX = 1835f;
            public const float HeadersBottomOffsetY = 80f;
            public const float HeadersBottomInnerOffsetY = 40f;
            public const float QuoteMBaseArrowY = 140f;
            public const float QuoteMDistribBaseY = 105f;
            public const float QuoteMEndArrowLen = 130f;
            public const float QuoteMWingLen = 100f;
            public const float SmallArrowLen = 50f;
            public const float MediumArrowLen = 70f;
            public const float LargeArrowLen = 140f;
            public const float WingSmall = 50f;
            public const float WingMedium = 200f;
            public const float WingLarge = 240f;
            /// <summary>
            /// Gap between the front frame's right edge and the vertical Y quotes.
            /// </summary>
            public const float YAxisOffsetX = 250f;
            /// <summary>
            /// Boundary between the Y1 and Y quotes.
            /// </summary>
            public const float Y1EndY = 375f;
            /// <summary>
            /// X and height of the small drip tray OD quote at the tray's bottom left.
            /// </summary>
            public const float DripTrayVentODQuoteX = 140f;
            public const float DripTrayVentODDeltaY = 17f;
            /// <summary>
            /// X and height of the small distributor OD quote.
            /// </summary>
            public const float DistributorODQuoteX = 80f;
            public const float DistributorODDeltaY = 32f;
            public const float ODQuoteOffsetY = 80f;
            public const float ODQuoteWing = 100f;
            /// <summary>
            /// How far the top quotes rise when connections point vertically up.
            /// </summary>
            public const float VerticalUpTopQuotesOffsetY = 90f;
            /// <summary>
            /// Gap kept between the vertical-up OD quote and the top of the connection end, or of
            /// the pipe when there is no end.
            /// </summary>
            public const float VerticalUpODQuoteClearanceY = 35f;
            public const float VerticalUpODQuoteWing = 150f;
        }

        /// <summary>
        /// Draw-order keys; Render sorts ascending, so lower values paint first and end up
        /// underneath. Everything under Quotes (200) is painted and flushed before any quote
        /// raycasts, so a part has to stay below 200 to be measurable. Cover plates behind the air
        /// flow (-100) go under all parts, while front ones (+100) cover frame and supports but
        /// stay under the drip tray.
        /// </summary>
        private static class ZIndex
        {
            public const int SideConnectionsBase = 0;
            public const int SideConnectionsFront = +5;
            public const int SideConnectionsBack = -5;
            public const int FrontConnections = 10;
            public const int Tubes = 10;
            public const int DefrostResistors = 15;
            public const int Fins = 20;
            public const int Frame = 50;
            /// <summary>
            /// Supports sit under the frame (50) but over fins and tubes; the +1 and +2 keep
            /// horizontal, vertical and angular supports in a fixed stacking order.
            /// </summary>
            public const int SupportsHorizontal = 40;
            public const int SupportsVertical = SupportsHorizontal + 1;
            public const int SupportsAngular = SupportsHorizontal + 2;
            public const int Accessories = 90;
            public const int DripTray = 110;
            public const int Quotes = 200;
            public const int CoverPlateBehindAir = -100;
            public const int CoverPlateFrontAir = +100;
        }

        /// <summary>
        /// Pixels per source unit on each axis, set once in the constructor. Raycast multiplies by
        /// them to reach pixel space and divides by them to come back.
        /// </summary>
        private readonly float scaleX;
        private readonly float scaleY;

        private const float ARROW_HEAD_ANGLE = 30f;
        /// <summary>
        /// Length of each arrowhead stroke. It is also the 20-unit margin on each side of every
        /// front header column and of the front frame.
        /// </summary>
        private const float ARROW_WINGS_LEN = 20f;
        private const float STROKE_WIDTH = 4f;
        /// <summary>
        /// Label text size; QuoteContext also uses it as the height of one label line.
        /// </summary>
        private const float LABEL_FONT_SIZE = 80f;
        private const float HALF_STROKE_WIDTH = 2f;
        private const float QUARTER_STROKE_WIDTH = 1f;

        private readonly SKImageInfo imageInfo;
        private readonly SKSurface surface;
        private readonly SKCanvas canvas;
        /// <summary>
        /// Filled by Enqueue during DrawComponents and emptied in Render's finally block. It holds
        /// closures, so any value they capture by reference is read only when Render runs them.
        /// </summary>
        private readonly List<(int zIndex, Action drawCall)> drawCalls;

        #region Headers orientation helpers

        /// <summary>
        /// Unknown is drawn as SameFacing. Only the cover plate, cover box and front drip tray
        /// methods normalise; the other methods switch on the raw value, where Unknown falls into
        /// their default branch.
        /// </summary>
        private static AlvaNix.WpHeadersOrientation NormalizeHeadersOrientation(AlvaNix.WpHeadersOrientation o)
            => o == AlvaNix.WpHeadersOrientation.Unknown ? AlvaNix.WpHeadersOrientation.SameFacing : o;

        /// <summary>
        /// Trasversal and Longitudinal are drawn as square connections; VerticalUp and the
        /// remaining values take other paths.
        /// </summary>
        private static bool IsSquareConnection(AlvaNix.ConnectionOrientation connectionOrientation)
            => connectionOrientation == AlvaNix.ConnectionOrientation.Trasversal
            || connectionOrientation == AlvaNix.ConnectionOrientation.Longitudinal;

        /// <summary>
        /// Chooses the SIDE_HEADER flip for a square connection. Trasversal mirrors it left-right,
        /// a bottom connection mirrors it top-bottom, and both mirrors apply for a bottom
        /// Trasversal. Flips come from the caches, so repeated calls return the same bitmap
        /// objects.
        /// </summary>
        private static SKBitmap GetSquareHeader(AlvaNix.ConnectionOrientation connectionOrientation, bool connectionOnTop)
        {
            bool isHorizontal = connectionOrientation == AlvaNix.ConnectionOrientation.Trasversal;//orizzontale o verticale

            if (isHorizontal && connectionOnTop)//alto dx
                return FlipHorizontal(SIDE_HEADER);

            if (isHorizontal && !connectionOnTop)//basso dx
                return FlipVertical(FlipHorizontal(SIDE_HEADER));

            if (!connectionOnTop)//basso sx
                return FlipVertical(SIDE_HEADER);

            return SIDE_HEADER;//alto sx
        }

        /// <summary>
        /// Must stay paired with GetSquareHeader: each branch returns the insets mirrored in the
        /// same way the bitmap was flipped.
        /// </summary>
        private static SKRectI GetSquareHeaderNinePatch(AlvaNix.ConnectionOrientation connectionOrientation, bool connectionOnTop)
        {
            bool isHorizontal = connectionOrientation == AlvaNix.ConnectionOrientation.Trasversal; //orizzontale o verticale

            if (isHorizontal && connectionOnTop)//alto dx
                return NinePatch.SideHeaderTopRight;

            if (isHorizontal && !connectionOnTop)//basso dx
                return NinePatch.SideHeaderBottomRight;

            if (!connectionOnTop)//basso sx
                return NinePatch.SideHeaderBottomLeft;

            return NinePatch.SideHeaderTopLeft;//alto sx
        }

        /// <summary>
        /// In the opposite layouts the right-hand square header (onLeft false) goes to z-index -5,
        /// behind tubes and frame, and the left one to 10. Every other layout uses 10.
        /// </summary>
        private static int GetFrontSquareZIndex(AlvaNix.WpHeadersOrientation orientation, bool onFront, bool onLeft)
            => (orientation == AlvaNix.WpHeadersOrientation.Opposite_2h_inlet_front
             || orientation == AlvaNix.WpHeadersOrientation.Opposite_2h_inlet_back)
                ? (onLeft ? 10 : -5)
                : 10;
        #endregion

        /// <summary>
        /// A default SKImageInfo means 3400 x 1500, giving scale 1, and a null surface is replaced
        /// by a new raster surface of that size. The canvas scale is applied once here and never
        /// reset, so every later draw, Render's Clear included, runs in source units.
        /// </summary>
        public HeRenderer2D(SKImageInfo info, SKSurface surface)
        {
            imageInfo = info != default ? info : new SKImageInfo((int)SOURCE_IMAGE_WIDTH, (int)SOURCE_IMAGE_HEIGHT);
            this.surface = surface ?? SKSurface.Create(imageInfo);
            canvas = this.surface.Canvas;
            drawCalls = new List<(int, Action)>(DRAW_CALLS_INITIAL_CAPACITY);

            // For example, a 1700 x 750 image gives scaleX = scaleY = 0.5; a zero width or height
            // gives scale 0, which makes Render return at once.
            scaleX = imageInfo.Width / SOURCE_IMAGE_WIDTH;
            scaleY = imageInfo.Height / SOURCE_IMAGE_HEIGHT;
            canvas.Scale(scaleX, scaleY);
            // Clearing here means a snapshot taken before any Render is a plain white image.
            canvas.Clear(BG_COLOR);
        }

        /// <summary>
        /// Renders at the source size, 3400 x 1500, into a surface of its own.
        /// </summary>
        public HeRenderer2D() : this(default, null) { }

        /// <summary>
        /// File.Create truncates an existing file. PNG ignores the quality value.
        /// </summary>
        public void SaveToFile(string filePath)
        {
            // Snapshot captures the surface as it is now, so calling this before Render writes a
            // blank white image.
            using (SKImage image = surface.Snapshot())
            using (SKData data = image.Encode(SKEncodedImageFormat.Png, PNG_ENCODE_QUALITY))
            using (FileStream stream = File.Create(filePath))
                data.SaveTo(stream);
        }

        public System.Drawing.Bitmap ToBitmap()
        {
            // Round-trips through PNG bytes. Constructing a new Bitmap copies the decoded image,
            // so the GDI+ image and its memory stream can both be disposed before returning.
            using (SKImage image = surface.Snapshot())
            using (SKData data = image.Encode(SKEncodedImageFormat.Png, PNG_ENCODE_QUALITY))
            using (MemoryStream memoryStream = new MemoryStream(data.ToArray()))
            using (System.Drawing.Image img = System.Drawing.Image.FromStream(memoryStream))
                return new System.Drawing.Bitmap(img);
        }

        /// <summary>
        /// Rende l'intera scena 2D per le dimensioni camera configurate.
        /// </summary>
        public void Render(He2DRenderInputs inputs)
        {
            // Nothing is drawn, not even the clear, when a scale is zero or inputs are missing;
            // the surface keeps its previous pixels.
            if (scaleX == 0 || scaleY == 0 || inputs == null)
                return;

            // Wipes the previous render so old pixels cannot show through or be hit by this
            // render's raycasts.
            canvas.Clear(BG_COLOR);

            try
            {
                // Only fills drawCalls; no pixels change until the loops below run.
                DrawComponents(inputs);

                // Ordina le draw call per z-index.
                drawCalls.Sort((a, b) => a.zIndex.CompareTo(b.zIndex));

                // The list is now sorted by ascending z-index. List.Sort is not stable, so calls
                // that share a z-index have no guaranteed order between them, and parts that must
                // stack in a set order need different z-indexes.
                int total = drawCalls.Count;
                int i = 0;

                // Disegna tutto sotto Quotes (zIndex < 200) su canvas
                for (; i < total && drawCalls[i].zIndex < 200; i++)
                    drawCalls[i].drawCall();

                // I flush() devono arrivare PRIMA dei PeekPixels() nelle raycast delle quote.
                canvas.Flush();
                // Both flushes happen once, after all parts and before the first quote runs, so
                // every quote raycast sees the finished drawing.
                surface.Flush();

                // Quotes run in sorted order, each raycasting the pixels painted so far. Their
                // black lines never match a material colour, but where an earlier quote covers a
                // part, a later ray no longer meets that part's colour.
                for (; i < total; i++)
                    drawCalls[i].drawCall();
            }
            catch (Exception e)
            {
                // Any exception from a draw call ends the rest of the list. Pixels already painted
                // stay on the surface, and only the message reaches the console.
                Console.WriteLine(e.Message);
            }
            finally
            {
                // Runs even after an exception, so the next Render starts from an empty list.
                drawCalls.Clear();
            }
        }

        #region Draw components

        /// <summary>
        /// The order of these calls only sets enqueue order; what ends up on top comes from the
        /// z-indexes after the sort.
        /// </summary>
        private void DrawComponents(He2DRenderInputs inputs)
        {
            DrawFrame(inputs);
            DrawFinsSide(inputs);
            DrawTubesSide(inputs);
            DrawConnections(inputs);
            DrawDistributors(inputs);
            DrawSupports(inputs);
            DrawCoverPlates(inputs);
            DrawCoverBoxes(inputs);
            DrawDripTray(inputs);
            DrawDropEliminator(inputs);
            DrawDefrostResistors(inputs);
            DrawQuotes(inputs);
        }

        #region Frame

        private void DrawFrame(He2DRenderInputs inputs)
        {
            DrawFrameSide(inputs);
            DrawFrameFront(inputs);
        }

        private void DrawFrameSide(He2DRenderInputs inputs)
        {
            // Frame bitmaps are tinted with the plates material; the ray colour for the frame in
            // QuoteContext uses ShouldersMaterial.
            SKColor color = MATERIALS_COLOR_MAP[inputs.PlatesMaterial];
            bool isSlopedShoulders = inputs.HeadersOrientation == AlvaNix.WpHeadersOrientation.Sloped;

            // External plates and the sloped layout each pick a different side frame image, all
            // drawn at the side origin.
            if (inputs.HasExternalPlates)
            {
                Enqueue(() => DrawBitmap(
                    isSlopedShoulders ? SIDE_FRAME_EXT_SLOPED_PLATES : SIDE_FRAME_EXT_PLATES,
                    Layout.SideOriginX,
                    Layout.SideOriginY,
                    multiplyColor: color
                ), ZIndex.Frame);
            }
            else
            {
                Enqueue(() => DrawBitmap(
                    isSlopedShoulders ? SIDE_FRAME_INT_SLOPED_PLATES : SIDE_FRAME_INT_PLATES,
                    Layout.SideOriginX,
                    Layout.SideOriginY,
                    multiplyColor: color
                ), ZIndex.Frame);
            }
        }

        private void DrawFrameFront(He2DRenderInputs inputs)
        {
            SKColor color = MATERIALS_COLOR_MAP[inputs.PlatesMaterial];
            // Only the plate type chooses the front frame image; the sloped layout changes just
            // its height.
            SKBitmap frame = inputs.HasExternalPlates ? FRONT_FRAME_EXT_PLATES : FRONT_FRAME_INT_PLATES;
            float x = Layout.GetFrontFrameX(inputs);
            float y = Layout.FrontOriginY;
            float width = GetFrontFrameWidth(inputs.HeadersOrientation, inputs.DropEliminatorType, inputs.InterlacedSectionsCount);
            // External plates on sloped tubes take the taller sloped side image's height, and
            // every other case uses the external front image's height.
            float height = (inputs.HasExternalPlates && inputs.HeadersOrientation == WpHeadersOrientation.Sloped)
                ? SIDE_FRAME_EXT_SLOPED_PLATES.Height
                : FRONT_FRAME_EXT_PLATES.Height;
            var center = inputs.HasExternalPlates ? NinePatch.FrontFrameExternalPlates : NinePatch.FrontFrameInternalPlates;

            // Enqueued at z-index 0, under the front connections (10) and accessories (90), so
            // those are painted over the frame.
            Enqueue(() => DrawNinePatchBitmap(
                frame,
                x,
                y,
                width,
                height,
                center,
                multiplyColor: color
            ), 0);
        }

        #endregion

        #region Fins

        private void DrawFinsSide(He2DRenderInputs inputs)
        {
            // Fins are optional, unlike tubes, which are always drawn.
            if (!inputs.DrawFins) return;

            SKColor color = MATERIALS_COLOR_MAP[inputs.FinsMaterial];
            SKBitmap img;
            // Vertical headers use the horizontal fins image and the default case uses the
            // vertical one; Opposite, SameFacing, Horizontal and Unknown all take the default.
            switch (inputs.HeadersOrientation)
            {
                case WpHeadersOrientation.Vertical:
                    img = FINS_HORIZONTAL;
                    break;

                case WpHeadersOrientation.Sloped:
                    img = FINS_SLOPED;
                    break;

                default:
                    img = FINS_VERTICAL;
                    break;
            }

            // Fins are the only bitmap drawn with antialiasing and high filtering. Other parts use
            // FilterQuality None, which keeps each tinted pixel's colour unblended for the
            // raycasts.
            Enqueue(() => DrawBitmap(
                img,
                460,
                250,
                multiplyColor: color,
                highQuality: true
            ), ZIndex.Fins);
        }

        #endregion

        #region Tubes

        private void DrawTubesSide(He2DRenderInputs inputs)
        {
            SKColor color = MATERIALS_COLOR_MAP[inputs.TubesMaterial];
            SKBitmap img;
            // Same three-way choice as the fins, but here the image named after the orientation is
            // used directly.
            switch (inputs.HeadersOrientation)
            {
                case WpHeadersOrientation.Vertical:
                    img = TUBES_VERTICAL;
                    break;

                case WpHeadersOrientation.Sloped:
                    img = TUBES_SLOPED;
                    break;

                default:
                    img = TUBES_HORIZONTAL;
                    break;
            }

            Enqueue(() => DrawBitmap(
                img,
                Layout.SideOriginX,
                Layout.SideOriginY,
                multiplyColor: color
            ), ZIndex.Tubes);
        }

        #endregion

        #region Connections

        private void DrawConnections(He2DRenderInputs inputs)
        {
            DrawConnectionsSide(inputs);
            DrawConnectionsFront(inputs);
        }

        /// <summary>
        /// Dispatches the side-view headers by orientation. Vertical and Horizontal have dedicated
        /// methods. Sloped draws a return pipe plus one top-left header. The opposite layouts put
        /// inlets and outlets on different sides, and every other layout puts both on the left, in
        /// front or behind.
        /// </summary>
        private void DrawConnectionsSide(He2DRenderInputs inputs)
        {
            WpHeadersOrientation orientation = inputs.HeadersOrientation;
            MaterialType headersMaterial = inputs.HeaderMaterial;
            int headersCount = inputs.ConnectionCount;
            ConnectionOrientation connectionsOrientation = inputs.ConnectionsOrientation;
            ConnectionEndType connectionEndType = inputs.ConnectionEndType;
            MaterialType connectionEndMaterial = inputs.ConnectionEndMaterial;
            int inletsCount = inputs.InletsCount;
            int outletsCount = inputs.OutletsCount;
            bool hasInlets = inletsCount > 0;
            bool hasOutlets = outletsCount > 0;
            int stackedSectionsCount = inputs.StackedSectionsCount;
            bool isInletXLeftOrBottom = inputs.IsInletXLeftOrBottom;
            bool isInletYUpOrLeft = inputs.IsInletYUpOrLeft;
            bool hasVent = inputs.DrawVents;
            bool isTubeHeader = inputs.DrawTubeHeaders;

            // Undefined has no colour in the material map, so nothing is drawn for it.
            if (headersMaterial == MaterialType.Undefined)
                return;

            if (orientation == WpHeadersOrientation.Vertical)
            {
                EnqueueSideHorizontalPipesConnection(headersMaterial, connectionEndType, connectionEndMaterial, hasVent);
                return;
            }

            if (orientation == WpHeadersOrientation.Sloped)
            {
                // The sloped layout draws its single header with one section, one header and one
                // connection, top-left and in front, whatever the counts in the inputs.
                EnqueueSideReturnPipeConnection(headersMaterial, connectionEndType, connectionEndMaterial, hasVent);
                EnqueueSideStandardConnections(isTubeHeader, 1, 1, 1, connectionsOrientation, true, true, true, headersMaterial, connectionEndType, connectionEndMaterial, hasVent);
                return;
            }

            // inlet_front puts inlets on the left and outlets on the right, both at the front
            // z-index; inlet_back below mirrors the sides.
            if (orientation == WpHeadersOrientation.Opposite_2h_inlet_front)
            {
                if (hasInlets)
                    EnqueueSideStandardConnections(isTubeHeader, stackedSectionsCount, inletsCount, headersCount, connectionsOrientation, isInletYUpOrLeft, true, true, headersMaterial, connectionEndType, connectionEndMaterial, hasVent);

                if (hasOutlets)
                    EnqueueSideStandardConnections(isTubeHeader, stackedSectionsCount, outletsCount, headersCount, connectionsOrientation, !isInletYUpOrLeft, true, false, headersMaterial, connectionEndType, connectionEndMaterial, hasVent);

                return;
            }

            if (orientation == WpHeadersOrientation.Opposite_2h_inlet_back)
            {
                if (hasInlets)
                    EnqueueSideStandardConnections(isTubeHeader, stackedSectionsCount, inletsCount, headersCount, connectionsOrientation, isInletYUpOrLeft, true, false, headersMaterial, connectionEndType, connectionEndMaterial, hasVent);

                if (hasOutlets)
                    EnqueueSideStandardConnections(isTubeHeader, stackedSectionsCount, outletsCount, headersCount, connectionsOrientation, !isInletYUpOrLeft, true, true, headersMaterial, connectionEndType, connectionEndMaterial, hasVent);

                return;
            }

            // Horizontal connections draw inlet and outlet pipes per section instead of headers.
            if (orientation == WpHeadersOrientation.Horizontal)
            {
                EnqueueSideHorizontalConnections(headersMaterial, inputs.IsTopInlet, stackedSectionsCount, inletsCount, outletsCount, connectionEndType, connectionEndMaterial, hasVent);
                return;
            }

            // Default layouts (SameFacing and the rest) keep both headers on the left.
            // IsInletXLeftOrBottom decides which one takes the front z-index (+5) and which the
            // back (-5), and the outlet gets the opposite top or bottom from the inlet.
            if (hasInlets)
                EnqueueSideStandardConnections(isTubeHeader, stackedSectionsCount, inletsCount, headersCount, connectionsOrientation, isInletYUpOrLeft, isInletXLeftOrBottom, true, headersMaterial, connectionEndType, connectionEndMaterial, hasVent);

            if (hasOutlets)
                EnqueueSideStandardConnections(isTubeHeader, stackedSectionsCount, outletsCount, headersCount, connectionsOrientation, !isInletYUpOrLeft, !isInletXLeftOrBottom, true, headersMaterial, connectionEndType, connectionEndMaterial, hasVent);
        }

        /// <summary>
        /// Front-view counterpart of DrawConnectionsSide with the same dispatch. It additionally
        /// passes the front origin inputs, the interlaced section count and the per-side connection
        /// counts.
        /// </summary>
        private void DrawConnectionsFront(He2DRenderInputs inputs)
        {
            WpHeadersOrientation orientation = inputs.HeadersOrientation;
            MaterialType headersMaterial = inputs.HeaderMaterial;
            int inletHeadersCount = inputs.InletConnectionCount;
            int outletHeadersCount = inputs.OutletConnectionCount;
            bool hasInlets = inputs.InletsCount > 0;
            bool hasOutlets = inputs.OutletsCount > 0;
            int stackedSectionsCount = inputs.StackedSectionsCount;
            int interlacedSectionsCount = inputs.InterlacedSectionsCount;
            int inletsCount = inputs.InletsCount;
            int outletsCount = inputs.OutletsCount;
            bool isInletXLeftOrBottom = inputs.IsInletXLeftOrBottom;
            bool isInletYUpOrLeft = inputs.IsInletYUpOrLeft;
            bool hasVent = inputs.DrawVents;
            bool isTubeHeader = inputs.DrawTubeHeaders;

            // Undefined has no colour in the material map, so nothing is drawn for it.
            if (headersMaterial == MaterialType.Undefined)
                return;

            if (orientation == WpHeadersOrientation.Vertical)
            {
                EnqueueFrontHorizontalPipesConnection(inputs, headersMaterial, hasVent);
                return;
            }

            if (orientation == WpHeadersOrientation.Sloped)
            {
                EnqueueFrontReturnPipeConnection(inputs, headersMaterial, hasVent);
                // As in the side view, the sloped layout draws one top header regardless of the
                // input counts.
                EnqueueFrontStandardConnections(inputs, isTubeHeader, orientation, 1, 1, 1, 1, true, true, true, headersMaterial, hasVent);
                return;
            }

            if (orientation == WpHeadersOrientation.Opposite_2h_inlet_front)
            {
                if (hasInlets)
                    EnqueueFrontStandardConnections(inputs, isTubeHeader, orientation, inletsCount, stackedSectionsCount, interlacedSectionsCount, inletHeadersCount, isInletYUpOrLeft, true, true, headersMaterial, hasVent);

                if (hasOutlets)
                    EnqueueFrontStandardConnections(inputs, isTubeHeader, orientation, outletsCount, stackedSectionsCount, interlacedSectionsCount, outletHeadersCount, !isInletYUpOrLeft, true, false, headersMaterial, hasVent);

                return;
            }

            if (orientation == WpHeadersOrientation.Opposite_2h_inlet_back)
            {
                if (hasInlets)
                    EnqueueFrontStandardConnections(inputs, isTubeHeader, orientation, inletsCount, stackedSectionsCount, interlacedSectionsCount, inletHeadersCount, isInletYUpOrLeft, true, false, headersMaterial, hasVent);

                if (hasOutlets)
                    EnqueueFrontStandardConnections(inputs, isTubeHeader, orientation, outletsCount, stackedSectionsCount, interlacedSectionsCount, outletHeadersCount, !isInletYUpOrLeft, true, true, headersMaterial, hasVent);

                return;
            }

            if (orientation == WpHeadersOrientation.Horizontal)
            {
                EnqueueFrontHorizontalConnections(inputs, headersMaterial, inputs.IsTopInlet, stackedSectionsCount, inletsCount, outletsCount, hasVent);
                return;
            }

            // In the default layouts IsInletXLeftOrBottom becomes onFront, which in SameFacing
            // shifts that header set to the right, past the interlaced sections.
            if (hasInlets)
                EnqueueFrontStandardConnections(inputs, isTubeHeader, orientation, inletsCount, stackedSectionsCount, interlacedSectionsCount, inletHeadersCount, isInletYUpOrLeft, isInletXLeftOrBottom, true, headersMaterial, hasVent);

            if (hasOutlets)
                EnqueueFrontStandardConnections(inputs, isTubeHeader, orientation, outletsCount, stackedSectionsCount, interlacedSectionsCount, outletHeadersCount, !isInletYUpOrLeft, !isInletXLeftOrBottom, true, headersMaterial, hasVent);
        }

        private void EnqueueFrontStandardConnections(He2DRenderInputs inputs, bool isTubeHeader, WpHeadersOrientation orientation, int headersCount, int stackedSections, int interlacedSections,
                                                     int connCount, bool connectionOnTop, bool onFront, bool onLeft, MaterialType pipesMat, bool hasVent)
        {
            // Every piece enqueued here sits at z-index 10 or just above it, over the front frame
            // at 0.
            int zIndex = ZIndex.FrontConnections;
            SKColor pipeColor = MATERIALS_COLOR_MAP[pipesMat];

            // Vertical-up connections draw one vertical pipe per header column, topped by a
            // rotated connection end, instead of header bodies.
            if (inputs.ConnectionsOrientation == AlvaNix.ConnectionOrientation.VerticalUp)
            {
                // The front view draws this set only once; calls for the right-hand side, which
                // also have onLeft false, return here.
                if (!onLeft) return;

                // At least one column is drawn even when headersCount is 0 or negative.
                int cols = Math.Max(headersCount, 1);
                float headerWidth = FRONT_HEADER.Width;
                float headerSpanWidth = ARROW_WINGS_LEN + headerWidth + ARROW_WINGS_LEN;
                // In SameFacing the front set is shifted right by one column span per interlaced
                // section; for example 2 interlaced sections and a 60-wide header shift it 2 * (20
                // + 60 + 20) = 200.
                float startX = Layout.GetFrontOriginX(inputs) + (onFront && orientation == AlvaNix.WpHeadersOrientation.SameFacing
                    ? headerSpanWidth * interlacedSections
                    : 0f);
                float verticalPipeY = Layout.FrontOriginY;

                for (int i = 0; i < cols; i++)
                {
                    // Each vertical pipe is centred on its header column.
                    float verticalPipeX = startX + i * headerSpanWidth + (FRONT_HEADER.Width - FRONT_HEADER_VERTICAL.Width) / 2f;

                    Enqueue(() => DrawBitmap(
                        FRONT_HEADER_VERTICAL,
                        verticalPipeX,
                        verticalPipeY,
                        multiplyColor: pipeColor
                    ), zIndex);

                    if (inputs.ConnectionEndType != ConnectionEndType.__)
                    {
                        // Connection ends are side-view images, so they are turned 90 degrees to
                        // stand on top of the pipe; Rotate caches the result.
                        SKBitmap verticalConnEnd = Rotate(SIDE_CONN_ENDS_MAP[inputs.ConnectionEndType], DEG_90);
                        SKColor verticalConnEndColor = MATERIALS_COLOR_MAP[inputs.ConnectionEndMaterial];
                        // Centred over the pipe and placed so its bottom edge touches the pipe top
                        // at FrontOriginY.
                        float verticalConnEndX = verticalPipeX + (FRONT_HEADER_VERTICAL.Width - verticalConnEnd.Width) / 2f;
                        float verticalConnEndY = verticalPipeY - verticalConnEnd.Height;

                        Enqueue(() => DrawBitmap(
                            verticalConnEnd,
                            verticalConnEndX,
                            verticalConnEndY,
                            multiplyColor: verticalConnEndColor
                        ), zIndex + 1);
                    }
                }

                return;
            }

            // Square connections have their own geometry and their own z-index rule.
            if (IsSquareConnection(inputs.ConnectionsOrientation))
            {
                EnqueueFrontSquareConnections(inputs, orientation, headersCount, stackedSections, connectionOnTop, onFront, onLeft, pipesMat, hasVent);
                return;
            }

            // From here on, only left-hand calls draw; for the opposite layouts' right side the
            // front view shows nothing.
            if (!onLeft) return;

            // Guards the division below; zero or negative sections draw nothing.
            if (stackedSections <= 0) return;

            // Number of connections per header, at least 1; more than one adds caps and middle
            // pieces.
            int cols2 = Math.Max(connCount, 1);
            // Each header spans an equal share of the 820-unit column; 2 sections give 410 each.
            float headerHeight = 820.0f / stackedSections;
            float headerWidth2 = FRONT_HEADER.Width;
            float headerSpanWidth2 = ARROW_WINGS_LEN + headerWidth2 + ARROW_WINGS_LEN;
            // Same SameFacing shift as in the vertical-up branch.
            float startX2 = Layout.GetFrontOriginX(inputs) + (onFront && orientation == AlvaNix.WpHeadersOrientation.SameFacing
                ? headerSpanWidth2 * interlacedSections
                : 0f);
            // Insets matching the body bitmap's flip, so the unstretched end stays at the
            // connection side.
            SKRectI bodyCenter9Patch = connectionOnTop ? NinePatch.FrontHeaderTop : NinePatch.FrontHeaderBottom;

            // Conservo le varianti: batch FRONT_HEADER/FRONT_HEADER_2/FRONT_HEADER_STRAIGHT.
            SKBitmap bodyHeader = isTubeHeader
                ? FRONT_HEADER_STRAIGHT
                : (connectionOnTop
                    ? FRONT_HEADER
                    : FlipVertical(FRONT_HEADER));
            // Cap and middle pieces are flipped with the connection side; a vertical flip comes
            // from the cache.
            SKBitmap bodyHeaderCap = connectionOnTop ? FRONT_HEADER_2 : FlipVertical(FRONT_HEADER_2);
            SKBitmap headerMiddle = connectionOnTop ? FRONT_HEADER_STRAIGHT : FlipVertical(FRONT_HEADER_STRAIGHT);

            // Headers fill the sections top to bottom, then move one column to the right. gridCol
            // is the vertical slot and gridRow the column, so 5 headers over 2 sections go (0,0),
            // (1,0), (0,1), (1,1), (0,2), using three columns.
            for (int i = 0; i < headersCount; i++)
            {
                int gridCol = i % stackedSections;
                int gridRow = i / stackedSections;
                float newOffsetX = startX2 + gridRow * headerSpanWidth2;
                // Slot top plus StackedGap per slot. A tube header with a bottom connection is
                // bottom-aligned in its slot, since it keeps its natural height.
                float newOffsetY = Layout.HeadersStartY
                                    + gridCol * (headerHeight + Layout.StackedGap)
                                    + (isTubeHeader && !connectionOnTop ? headerHeight - bodyHeader.Height : 0);

                // Tube headers are one unstretched bitmap; the non-tube branch builds body, middle
                // pieces and cap.
                if (isTubeHeader)
                {
                    float headerX = newOffsetX;
                    float headerY = newOffsetY;
                    Enqueue(() => DrawBitmap(
                    bodyHeader,
                    headerX,
                    headerY,
                    multiplyColor: pipeColor
                ), zIndex);
                }
                else
                {
                    // With several connections the body is shortened by half the cap's width,
                    // taken here as its height, and moved down by that amount when the connection
                    // is at the bottom.
                    float capHeight = cols2 > 1 ? bodyHeaderCap.Width / 2f : 0f;
                    float bodyX = newOffsetX;
                    float bodyY = connectionOnTop ? newOffsetY : newOffsetY + capHeight;
                    float bodyHeight = headerHeight - capHeight;

                    Enqueue(() => DrawNinePatchBitmap(
                        bodyHeader,
                        bodyX,
                            bodyY,
                            bodyHeader.Width,
                            bodyHeight,
                            bodyCenter9Patch,
                            multiplyColor: pipeColor
                        ), zIndex);

                    // With three or more connections, middle pieces are spread evenly between the
                    // first and last cap positions. For 4 connections they sit at one third and
                    // two thirds of the way.
                    if (cols2 > 2)
                    {
                        float firstCapY = connectionOnTop ? newOffsetY : newOffsetY + headerHeight - headerMiddle.Height;
                        float lastCapY = connectionOnTop ? newOffsetY + headerHeight - headerMiddle.Height : newOffsetY;
                        for (int j = 1; j < cols2 - 1; j++)
                        {
                            float t = (float)j / (cols2 - 1);
                            float middleX = newOffsetX;
                            float middleY = firstCapY + (lastCapY - firstCapY) * t;
                            Enqueue(() => DrawBitmap(
                                headerMiddle,
                                middleX,
                                middleY,
                                multiplyColor: pipeColor
                            ), zIndex + 1);
                        }
                    }

                    // The cap goes at the end of the header opposite the connection side.
                    if (cols2 > 1)
                    {
                        float capX = newOffsetX;
                        float capY = connectionOnTop ? newOffsetY + headerHeight - bodyHeaderCap.Height : newOffsetY;
                        Enqueue(() => DrawBitmap(
                            bodyHeaderCap,
                            capX,
                            capY,
                            multiplyColor: pipeColor
                        ), zIndex + 1);
                    }
                }

                // The vent goes above the header for top connections and below it otherwise. For
                // tube headers it follows the bitmap's own height; otherwise it follows the full
                // slot height.
                if (hasVent)
                {
                    float ventX = newOffsetX + (bodyHeader.Width - VENT.Width) / 2f;
                    float ventY = newOffsetY + (connectionOnTop ? -VENT.Height : (isTubeHeader ? bodyHeader.Height : headerHeight));
                    Enqueue(() => DrawBitmap(
                        VENT,
                        ventX,
                        ventY
                    ), zIndex + 2);
                }
            }
        }

        /// <summary>
        /// Front view of Trasversal and Longitudinal connections: an L-shaped side header stretched
        /// between a square start x and a pipe x, plus an optional connection end and vent per row.
        /// </summary>
        private void EnqueueFrontSquareConnections(He2DRenderInputs inputs, WpHeadersOrientation orientation, int headersCount,
                                                   int stackedSections, bool connectionOnTop, bool onFront, bool onLeft,
                                                   MaterialType pipesMat, bool hasVent)
        {
            // Guards the division below; zero or negative sections draw nothing.
            if (stackedSections <= 0) return;

            // One row per header, at least 1 and at most the number of stacked sections.
            int cols = Math.Min(Math.Max(headersCount, 1), stackedSections);
            AlvaNix.ConnectionOrientation connOrient = inputs.ConnectionsOrientation;
            bool isHorizontal = connOrient == AlvaNix.ConnectionOrientation.Trasversal;
            // The opposite layouts stack top and bottom connections at the same spot, so both gaps
            // become 0 for them.
            bool isOpposite = orientation == AlvaNix.WpHeadersOrientation.Opposite_2h_inlet_front
                           || orientation == AlvaNix.WpHeadersOrientation.Opposite_2h_inlet_back;

            float headerHeight = 820.0f / stackedSections;
            // Outside the opposite layouts, a bottom connection is offset from the top one by one
            // header width plus 40 on each axis.
            float gapX = isOpposite ? 0f : FRONT_HEADER.Width + Layout.SquareFrontVerticalGapX;
            float gapY = isOpposite ? 0f : FRONT_HEADER.Width + Layout.SquareFrontVerticalGapY;
            // Width of a top plus bottom header pair, used to centre Longitudinal headers in the
            // frame.
            float headerSpanW = FRONT_HEADER.Width * 2f + Layout.SquareFrontVerticalGapY;

            float squareStartX = Layout.GetFrontOriginX(inputs);
            float pipeX;
            // Longitudinal connections are centred in the front frame; Trasversal ones start at
            // the front origin and run right to the pipe.
            if (!isHorizontal)
            {
                float frameX = Layout.GetFrontFrameX(inputs);
                float frameW = GetFrontFrameWidth(orientation, inputs.DropEliminatorType, inputs.InterlacedSectionsCount);
                // How much wider the side header is than the front header; the square header
                // starts this much further left, so its right edge lines up with the front column.
                float dx = SIDE_HEADER.Width - FRONT_HEADER.Width;
                if (isOpposite)
                {
                    float centerX = frameX + (frameW - FRONT_HEADER.Width) / 2f + Layout.SquareFrontSxCenterOffsetX;
                    squareStartX = centerX - dx;
                    pipeX = centerX - PIPE_SIDE_CENTER.Width;
                }
                else
                {
                    float headerSpanStartX = frameX + (frameW - headerSpanW) / 2f + Layout.SquareFrontSxCenterOffsetX;
                    squareStartX = headerSpanStartX + gapX - dx;
                    pipeX = headerSpanStartX - PIPE_SIDE_CENTER.Width;
                }
            }
            else
                pipeX = squareStartX + SIDE_HEADER.Width + PIPE_SIDE_CENTER.Width;

            // Z-index is 10 for the left set and -5 for the right set in the opposite layouts, 10
            // otherwise.
            int zIndex = GetFrontSquareZIndex(orientation, onFront, onLeft);
            SKColor pipeColor = MATERIALS_COLOR_MAP[pipesMat];
            SKRectI center9Patch = GetSquareHeaderNinePatch(connOrient, connectionOnTop);
            SKBitmap header = GetSquareHeader(connOrient, connectionOnTop);

            SKBitmap connEnd = null;
            SKColor connEndColor = default;
            if (inputs.ConnectionEndType != ConnectionEndType.__)
            {
                // Trasversal connections leave to the right, so the side-view end is mirrored to
                // face right.
                connEnd = isHorizontal ? FlipHorizontal(SIDE_CONN_ENDS_MAP[inputs.ConnectionEndType]) : SIDE_CONN_ENDS_MAP[inputs.ConnectionEndType];
                connEndColor = MATERIALS_COLOR_MAP[inputs.ConnectionEndMaterial];
            }

            for (int i = 0; i < cols; i++)
            {
                float rowY = Layout.HeadersStartY + i * (headerHeight + Layout.StackedGap);
                float squareX = squareStartX;
                // For bottom connections, the header starts gapY lower and is gapY shorter, so it
                // ends at the same slot bottom as the top header.
                float headerY = connectionOnTop ? rowY : rowY + gapY;
                float headerH = connectionOnTop ? headerHeight : headerHeight - gapY;
                // The connection centre line is 40 inside the slot edge nearest the connection.
                float offsetY = connectionOnTop ? rowY + Layout.ConnectionEndYOffset : rowY + headerHeight - Layout.ConnectionEndYOffset;

                // In non-opposite layouts a bottom connection is shifted by gapX: to the right for
                // Trasversal, to the left for Longitudinal.
                if (!isOpposite)
                {
                    if (isHorizontal) squareX += connectionOnTop ? 0f : gapX;
                    else squareX -= connectionOnTop ? 0f : gapX;
                }

                float headerX;
                float squareWidth;
                // Trasversal headers run from the square start to the pipe; Longitudinal headers
                // run from the pipe to the square start's right edge.
                if (isHorizontal)
                {
                    headerX = squareX;
                    squareWidth = pipeX - squareX;
                }
                else
                {
                    headerX = pipeX;
                    squareWidth = squareX + SIDE_HEADER.Width - pipeX;
                }

                // header
                Enqueue(() => DrawNinePatchBitmap(
                    header,
                    headerX,
                    headerY,
                    squareWidth,
                    headerH,
                    center9Patch,
                    multiplyColor: pipeColor
                ), zIndex);

                // conn end
                if (connEnd != null)
                {
                    // The end is attached to the pipe side: to its right for Trasversal, to its
                    // left for Longitudinal.
                    float connEndX = isHorizontal ? pipeX : pipeX - connEnd.Width;
                    float connEndY = offsetY - connEnd.Height / 2f;
                    Enqueue(() => DrawBitmap(
                        connEnd,
                        connEndX,
                        connEndY,
                        multiplyColor: connEndColor
                    ), zIndex + 1);
                }

                // vent
                if (hasVent)
                {
                    // The vent sits 50 inside the header's square corner, measured from the right
                    // for Trasversal and from the left for Longitudinal.
                    float ventX = isHorizontal
                    ? headerX + squareWidth - SIDE_HEADER.Width + Layout.VentOffsetX
                    : headerX + SIDE_HEADER.Width - VENT.Width - Layout.VentOffsetX;

                    float ventY = rowY + (connectionOnTop ? -VENT.Height : headerHeight);
                    Enqueue(() => DrawBitmap(
                        VENT,
                        ventX,
                        ventY
                    ), zIndex + 2);
                }
            }
        }

        /// <summary>
        /// Front view of the sloped layout's return pipe. Its bottom is aligned with the side
        /// return pipe's bottom at 335 + RETURN_PIPE_SIDE.Height.
        /// </summary>
        private void EnqueueFrontReturnPipeConnection(He2DRenderInputs inputs, MaterialType pipesMat, bool hasVent)
        {
            SKColor pipeColor = MATERIALS_COLOR_MAP[pipesMat];

            Enqueue(() => DrawBitmap(
                FRONT_HEADER_STRAIGHT,
                Layout.GetFrontOriginX(inputs),
                335 + RETURN_PIPE_SIDE.Height - FRONT_HEADER_STRAIGHT.Height,
                multiplyColor: pipeColor
            ), ZIndex.FrontConnections);

            // The vent hangs under the pipe, centred on it.
            if (hasVent)
                Enqueue(() => DrawBitmap(
                    VENT,
                    Layout.GetFrontOriginX(inputs) + (FRONT_HEADER_STRAIGHT.Width - VENT.Width) / 2,
                    335 + RETURN_PIPE_SIDE.Height
                ), ZIndex.FrontConnections);
        }

        /// <summary>
        /// Front view for vertical tubes: two straight pipes at y 150 and 1270, the same rows as
        /// the side pipes, with optional vents outside each.
        /// </summary>
        private void EnqueueFrontHorizontalPipesConnection(He2DRenderInputs inputs, MaterialType pipesMat, bool hasVent)
        {
            SKColor pipeColor = MATERIALS_COLOR_MAP[pipesMat];

            Enqueue(() => DrawBitmap(
                FRONT_HEADER_STRAIGHT,
                Layout.GetFrontOriginX(inputs),
                150,
                multiplyColor: pipeColor
            ), ZIndex.FrontConnections);

            Enqueue(() => DrawBitmap(
                FRONT_HEADER_STRAIGHT,
                Layout.GetFrontOriginX(inputs),
                1270,
                multiplyColor: pipeColor
            ), ZIndex.FrontConnections);

            if (hasVent)
            {
                Enqueue(() => DrawBitmap(
                    VENT,
                    Layout.GetFrontOriginX(inputs) + (FRONT_HEADER_STRAIGHT.Width - VENT.Width) / 2,
                    150 - VENT.Height
                ), ZIndex.FrontConnections);

                Enqueue(() => DrawBitmap(
                    VENT,
                    Layout.GetFrontOriginX(inputs) + (FRONT_HEADER_STRAIGHT.Width - VENT.Width) / 2,
                    1270 + FRONT_HEADER_STRAIGHT.Height
                ), ZIndex.FrontConnections);
            }
        }

        /// <summary>
        /// Front view for Horizontal connections: per stacked section, an inlet pipe and an outlet
        /// pipe, each drawn only while its index is under its count.
        /// </summary>
        private void EnqueueFrontHorizontalConnections(He2DRenderInputs inputs,
                                                       MaterialType pipesMat, bool isTopInlet, int stackedSections,
                                                       int inletsCount, int outletsCount, bool hasVent)
        {
            // Guards the division below; zero or negative sections draw nothing.
            if (stackedSections <= 0) return;

            float startX = Layout.GetFrontOriginX(inputs);
            // Sections follow each other with no StackedGap here, so 2 sections start at 335 and
            // 745.
            float pipeSpacing = 820f / stackedSections;
            int zIndex = ZIndex.SideConnectionsFront;

            SKBitmap inlet = FRONT_HEADER_STRAIGHT_2;
            // The outlet uses the same pipe bitmap flipped upside down.
            SKBitmap outlet = FlipVertical(FRONT_HEADER_STRAIGHT_2);

            SKColor pipeColor = MATERIALS_COLOR_MAP[pipesMat];
            // Space left in a slot after one pipe. For example, a 410 slot and a 60-high pipe give
            // 350, so the second pipe's top sits at 685 in the first slot.
            float headerHeight = pipeSpacing - inlet.Height;

            for (int i = 0; i < stackedSections; i++)
            {
                float offsetY = Layout.HeadersStartY + i * pipeSpacing;
                float pipeTopY = offsetY + headerHeight;

                // A top inlet puts the inlet at the slot top and the outlet at the slot bottom.
                // Otherwise the inlet moves 45 below the bottom pipe position and the outlet 45
                // above the slot top.
                float inletY = isTopInlet
                    ? offsetY
                    : pipeTopY + Layout.ConnectionEndYOffset + Layout.ConnectionPipeYOffset;

                float outletY = isTopInlet
                    ? pipeTopY
                    : offsetY - Layout.ConnectionEndYOffset - Layout.ConnectionPipeYOffset;

                // Inlets and outlets are counted separately, so a section index past one count
                // still draws the other pipe.
                if (i < inletsCount)
                {
                    float cachedInletY = inletY;
                    Enqueue(() => DrawBitmap(
                        inlet,
                        startX,
                        cachedInletY,
                        multiplyColor: pipeColor
                    ), zIndex);
                }

                if (i < outletsCount)
                {
                    float cachedOutletY = outletY;
                    Enqueue(() => DrawBitmap(
                        outlet,
                        startX,
                        cachedOutletY,
                        multiplyColor: pipeColor
                    ), zIndex);
                }
            }
        }

        /// <summary>
        /// Side view of one header set. VerticalUp draws a single vertical pipe and square
        /// orientations are handed off. Otherwise each stacked row gets a stretched header, middle
        /// pipes and a cap when there are several connections, an optional vent and one connection
        /// end per connection.
        /// </summary>
        private void EnqueueSideStandardConnections(bool isTubeHeader, int stackedSections, int headersCount, int connCount,
                                                    ConnectionOrientation connectionOrientation, bool connectionOnTop,
                                                    bool onFront, bool onLeft,
                                                    MaterialType pipesMat, ConnectionEndType connEndType,
                                                    MaterialType connEndMat, bool hasVent)
        {
            SKColor pipeColor = MATERIALS_COLOR_MAP[pipesMat];

            // One vertical pipe per side, independent of section and header counts.
            if (connectionOrientation == AlvaNix.ConnectionOrientation.VerticalUp)
            {
                // Front headers at +5 paint over back headers at -5, with tubes at 10 over both.
                int zIndex = onFront ? ZIndex.SideConnectionsFront : ZIndex.SideConnectionsBack;
                // On the left the pipe is aligned to the header's right edge; on the right it
                // starts at RIGHT_HEADERS_X.
                float verticalPipeX = onLeft
                    ? LEFT_HEADERS_X + SIDE_HEADER.Width - VERTICAL_PIPE_SIDE.Width
                    : RIGHT_HEADERS_X;
                float verticalPipeY = Layout.FrontOriginY;

                Enqueue(() => DrawBitmap(
                    VERTICAL_PIPE_SIDE,
                    verticalPipeX,
                    verticalPipeY,
                    multiplyColor: pipeColor
                ), zIndex);

                if (connEndType != ConnectionEndType.__)
                {
                    // Rotated 90 degrees and centred above the pipe, with its bottom edge at the
                    // pipe top.
                    SKBitmap verticalConnEnd = Rotate(SIDE_CONN_ENDS_MAP[connEndType], DEG_90);
                    SKColor verticalConnEndColor = MATERIALS_COLOR_MAP[connEndMat];
                    float verticalConnEndX = verticalPipeX + (VERTICAL_PIPE_SIDE.Width - verticalConnEnd.Width) / 2f;
                    float verticalConnEndY = verticalPipeY - verticalConnEnd.Height;

                    Enqueue(() => DrawBitmap(
                        verticalConnEnd,
                        verticalConnEndX,
                        verticalConnEndY,
                        multiplyColor: verticalConnEndColor
                    ), zIndex + 1);
                }

                return;
            }

            if (IsSquareConnection(connectionOrientation))
            {
                EnqueueSideSquareConnections(stackedSections, headersCount, connectionOrientation, connectionOnTop, onFront, onLeft, pipesMat, connEndType, connEndMat, hasVent);
                return;
            }

            // Guards the division below; zero or negative sections draw nothing.
            if (stackedSections <= 0) return;

            // Connections per header, at least 1; 2 or more add the cap, 3 or more add middle
            // pipes.
            int cols = Math.Max(connCount, 1);
            float headerHeight = 820.0f / stackedSections;
            int zIndex2 = onFront ? ZIndex.SideConnectionsFront : ZIndex.SideConnectionsBack;
            // Tube headers are 110 wider; on the right side they start 110 further left so their
            // right edge stays fixed.
            float tubeHeaderDisplacement = isTubeHeader ? Layout.TubeHeaderDisplacementX : 0f;
            var startX = onLeft ? LEFT_HEADERS_X : RIGHT_HEADERS_X - tubeHeaderDisplacement;
            SKRectI center9Patch = NinePatch.SideHeaderTopLeft;
            SKBitmap header = SIDE_HEADER;
            SKBitmap header2 = SIDE_HEADER_2;
            SKBitmap centerPipe = PIPE_SIDE_CENTER;

            // With ConnectionEndType.__ no end bitmap is drawn.
            SKBitmap connEnd = null;
            SKColor connEndStandardColor = default;
            if (connEndType != ConnectionEndType.__)
            {
                connEnd = SIDE_CONN_ENDS_MAP[connEndType];
                connEndStandardColor = MATERIALS_COLOR_MAP[connEndMat];
            }

            // Flips SIDE_HEADER so its connection corner matches top or bottom and left or right,
            // and picks the insets mirrored the same way.
            if (!connectionOnTop && onLeft)
            {
                header = FlipVertical(header);
                center9Patch = NinePatch.SideHeaderBottomLeft;
            }
            else if (connectionOnTop && !onLeft)
            {
                header = FlipHorizontal(header);
                center9Patch = NinePatch.SideHeaderTopRight;
            }
            else if (!connectionOnTop && !onLeft)
            {
                header = FlipVertical(FlipHorizontal(header));
                center9Patch = NinePatch.SideHeaderBottomRight;
            }

            // The cap is flipped to match the header only when it will be drawn.
            if (cols > 1)
            {
                header2 = connectionOnTop ? header2 : FlipVertical(header2);
                header2 = onLeft ? header2 : FlipHorizontal(header2);
            }

            // Centre pipes face outward, mirrored on the right side.
            centerPipe = onLeft ? centerPipe : FlipHorizontal(centerPipe);

            // At most one header row per stacked section.
            int rowsCount = Math.Min(headersCount, stackedSections);
            for (int row = 0; row < rowsCount; row++)
            {
                // Row top: 335 plus one slot and a 10-unit gap per row.
                float newY = Layout.HeadersStartY + row * (headerHeight + Layout.StackedGap);
                Enqueue(() => DrawNinePatchBitmap(
                   header,
                   startX,
                   newY,
                   header.Width + tubeHeaderDisplacement,
                   headerHeight,
                   center9Patch,
                   multiplyColor: pipeColor
               ), zIndex2);

                // Connections spread from 40 inside the edge nearest the connection to 40 inside
                // the opposite edge. For example, a row at 335 with height 410 and a top
                // connection spans 375 to 705.
                float connEndStartOffsetY = connectionOnTop
                    ? newY + Layout.ConnectionEndYOffset
                    : newY + headerHeight - Layout.ConnectionEndYOffset;
                float connEndEndOffsetY = connectionOnTop
                    ? newY + headerHeight - Layout.ConnectionEndYOffset
                    : newY + Layout.ConnectionEndYOffset;

                // Middle pipes are placed at the inner fractions. With 3 connections there is one
                // at t = 0.5, centred at 540 in the example above.
                if (cols > 2)
                {
                    // On the right side the centre pipe is aligned to the header's right edge,
                    // tube displacement included.
                    float centerPipeX = onLeft ? startX : startX + header.Width + tubeHeaderDisplacement - centerPipe.Width;
                    for (int i = 1; i < cols - 1; i++)
                    {
                        float t = (float)i / (cols - 1);
                        float pipeCenterY = connEndStartOffsetY + (connEndEndOffsetY - connEndStartOffsetY) * t;
                        float centerPipeY = pipeCenterY - centerPipe.Height / 2f;

                        Enqueue(() => DrawBitmap(
                            centerPipe,
                            centerPipeX,
                            centerPipeY,
                            multiplyColor: pipeColor
                        ), zIndex2 + 1);
                    }
                }

                if (cols > 1)
                {
                    float header2X = startX;
                    // The cap sits at the slot end away from the connection side.
                    float header2Y = connectionOnTop ? newY + headerHeight - header2.Height : newY;

                    Enqueue(() => DrawBitmap(
                        header2,
                        header2X,
                        header2Y,
                        multiplyColor: pipeColor
                    ), zIndex2 + 1);
                }

                if (hasVent)
                {
                    // The vent is 50 in from the header's outer edge: the left edge on the left
                    // side, the right edge on the right.
                    float ventOffsetX = onLeft ? Layout.VentOffsetX : header.Width - VENT.Width - Layout.VentOffsetX + tubeHeaderDisplacement;
                    float ventOffsetY = connectionOnTop ? -VENT.Height : headerHeight;
                    Enqueue(() => DrawBitmap(
                        VENT,
                        startX + ventOffsetX,
                        newY + ventOffsetY
                    ), zIndex2 + 3);
                }

                if (connEnd != null)
                {
                    // Ends are mirrored for the right side and sit just outside the header, left
                    // of it on the left and right of it on the right.
                    SKBitmap cachedConnEnd = onLeft ? connEnd : FlipHorizontal(connEnd);
                    float connEndX = onLeft ? startX - cachedConnEnd.Width : startX + header.Width + tubeHeaderDisplacement;

                    for (int col = 0; col < cols; col++)
                    {
                        // One end per connection, spread over the same span as the middle pipes. A
                        // single connection sits at t = 0, the edge nearest the connection.
                        float t = cols == 1 ? 0f : (float)col / (cols - 1);
                        float pipeCenterY = connEndStartOffsetY + (connEndEndOffsetY - connEndStartOffsetY) * t;
                        float connEndY = pipeCenterY - cachedConnEnd.Height / 2f;

                        Enqueue(() => DrawBitmap(
                            cachedConnEnd,
                            connEndX,
                            connEndY,
                            multiplyColor: connEndStandardColor
                        ), zIndex2 + 2);
                    }
                }
            }
        }

        /// <summary>
        /// Side view of square connections: Trasversal draws a front-header-shaped body plus its
        /// end piece in front, and Longitudinal draws a vertical pipe behind.
        /// </summary>
        private void EnqueueSideSquareConnections(int stackedSections, int headersCount, ConnectionOrientation connectionOrientation,
                                                  bool connectionOnTop, bool onFront, bool onLeft, MaterialType pipesMat,
                                                  ConnectionEndType connEndType, MaterialType connEndMat, bool hasVent)
        {
            // Guards the division below; zero or negative sections draw nothing.
            if (stackedSections <= 0) return;

            // One row per header, at least 1 and at most the stacked sections.
            int cols = Math.Min(Math.Max(headersCount, 1), stackedSections);
            bool isHorizontal = connectionOrientation == AlvaNix.ConnectionOrientation.Trasversal;

            float headerHeight = 820.0f / stackedSections;
            // On the left the body is right-aligned with where a standard side header would end.
            float startX = onLeft
                ? LEFT_HEADERS_X + SIDE_HEADER.Width - FRONT_HEADER.Width
                : RIGHT_HEADERS_X;
            // Trasversal bodies go in front (+5); Longitudinal pipes go behind (-5).
            int zIndex = isHorizontal ? ZIndex.SideConnectionsFront : ZIndex.SideConnectionsBack;
            SKColor pipeColor = MATERIALS_COLOR_MAP[pipesMat];
            // FRONT_HEADER is flipped upside down for bottom connections; the body's insets are
            // chosen to match that flip.
            SKRectI bodyPatch = connectionOnTop ? NinePatch.FrontHeaderTop : NinePatch.FrontHeaderBottom;
            SKBitmap bodyHeader = connectionOnTop ? FRONT_HEADER : FlipVertical(FRONT_HEADER);
            SKBitmap endHeader = connectionOnTop ? FRONT_HEADER : FlipVertical(FRONT_HEADER);

            for (int i = 0; i < cols; i++)
            {
                float headerY = Layout.HeadersStartY + i * (headerHeight + Layout.StackedGap);
                float endHeaderY = connectionOnTop ? headerY : headerY + headerHeight - endHeader.Height;

                if (isHorizontal)
                {
                    Enqueue(() => DrawNinePatchBitmap(
                        bodyHeader,
                        startX,
                        headerY,
                        FRONT_HEADER.Width,
                        headerHeight,
                        bodyPatch,
                        multiplyColor: pipeColor
                    ), zIndex);
                    // The end piece sits at the slot end nearest the connection, two z-levels
                    // above the body.
                    Enqueue(() => DrawBitmap(
                        endHeader,
                        startX,
                        endHeaderY,
                        multiplyColor: pipeColor
                    ), zIndex + 2);
                }
                else
                {
                    // With a vent, the pipe is lengthened by the vent height plus 60 on the
                    // connection side: upward for top connections, downward otherwise.
                    float ventSxBodyY = hasVent && connectionOnTop ? VENT.Height + Layout.SquareSideSxVentBodyExtraY : 0f;
                    float ventDxBodyY = hasVent && !connectionOnTop ? VENT.Height + Layout.SquareSideSxVentBodyExtraY : 0f;
                    float bodyY = headerY - ventSxBodyY;
                    // For example, a vent 40 high on a top connection starts the pipe 100 above
                    // the row and makes it 100 taller.
                    float bodyHeight = headerHeight + ventSxBodyY + ventDxBodyY;

                    Enqueue(() => DrawBitmap(
                        VERTICAL_PIPE_SIDE,
                        startX,
                        bodyY,
                        multiplyColor: pipeColor,
                        height: bodyHeight
                    ), zIndex);
                }

                if (hasVent)
                {
                    // The vent is centred on the front-header-wide column, above or below the
                    // slot.
                    float ventXDx = startX + (FRONT_HEADER.Width - VENT.Width) / 2f;
                    float ventYDx = headerY + (connectionOnTop ? -VENT.Height : headerHeight);
                    Enqueue(() => DrawBitmap(
                        VENT,
                        ventXDx,
                        ventYDx
                    ), zIndex + 3);
                }
            }
        }

        /// <summary>
        /// Side view of the sloped layout's return pipe at the left headers, with an optional vent
        /// below it and a connection end at its lower end. All of it is enqueued at the default
        /// z-index 0.
        /// </summary>
        private void EnqueueSideReturnPipeConnection(MaterialType pipesMat, ConnectionEndType connEndType,
                                                     MaterialType connEndMat, bool hasVent)
        {
            SKColor pipeColor = MATERIALS_COLOR_MAP[pipesMat];
            SKBitmap connEnd = null;
            SKColor connEndColor = default;

            Enqueue(() => DrawBitmap(
                RETURN_PIPE_SIDE,
                LEFT_HEADERS_X,
                Layout.HeadersStartY,
                multiplyColor: pipeColor
            ));

            if (hasVent)
                Enqueue(() => DrawBitmap(
                    VENT,
                    LEFT_HEADERS_X + Layout.VentOffsetX,
                    Layout.HeadersStartY + RETURN_PIPE_SIDE.Height
                ));

            if (connEndType != ConnectionEndType.__)
            {
                connEnd = SIDE_CONN_ENDS_MAP[connEndType];
                connEndColor = MATERIALS_COLOR_MAP[connEndMat];
                float connEndX = LEFT_HEADERS_X - connEnd.Width;
                // The end is centred 40 above the pipe's bottom edge.
                float connEndY = Layout.HeadersStartY + RETURN_PIPE_SIDE.Height - Layout.ConnectionEndYOffset - connEnd.Height / 2f;

                Enqueue(() => DrawBitmap(
                    connEnd,
                    connEndX,
                    connEndY,
                    multiplyColor: connEndColor
                ));
            }
        }

        /// <summary>
        /// Side view for vertical tubes: two horizontal pipes at y 150 and 1270, with optional
        /// vents outside them and connection ends to their left. All of it is enqueued at the
        /// default z-index 0.
        /// </summary>
        private void EnqueueSideHorizontalPipesConnection(MaterialType pipesMat, ConnectionEndType connEndType,
                                                          MaterialType connEndMat, bool hasVent)
        {
            SKColor pipeColor = MATERIALS_COLOR_MAP[pipesMat];
            SKBitmap connEnd = null;
            SKColor connEndColor = default;

            Enqueue(() => DrawBitmap(
                HORIZONTAL_PIPE_SIDE,
                LEFT_HEADERS_X,
                Layout.HorizontalPipeTopY,
                multiplyColor: pipeColor
            ));

            Enqueue(() => DrawBitmap(
                HORIZONTAL_PIPE_SIDE,
                LEFT_HEADERS_X,
                Layout.HorizontalPipeBottomY,
                multiplyColor: pipeColor
            ));

            if (hasVent)
            {
                Enqueue(() => DrawBitmap(
                    VENT,
                    LEFT_HEADERS_X + Layout.VentOffsetX,
                    Layout.HorizontalPipeTopY - VENT.Height
                ));

                Enqueue(() => DrawBitmap(
                    VENT,
                    LEFT_HEADERS_X + Layout.VentOffsetX,
                    Layout.HorizontalPipeBottomY + HORIZONTAL_PIPE_SIDE.Height
                ));
            }

            if (connEndType != ConnectionEndType.__)
            {
                connEnd = SIDE_CONN_ENDS_MAP[connEndType];
                connEndColor = MATERIALS_COLOR_MAP[connEndMat];
                float connEndX = LEFT_HEADERS_X - connEnd.Width;
                // The end is centred 40 below each pipe top, the same value as
                // ConnectionEndYOffset.
                float connEndY1 = Layout.HorizontalPipeTopY + 40f - connEnd.Height / 2f;
                float connEndY2 = Layout.HorizontalPipeBottomY + 40f - connEnd.Height / 2f;

                Enqueue(() => DrawBitmap(
                    connEnd,
                    connEndX,
                    connEndY1,
                    multiplyColor: connEndColor
                ));

                Enqueue(() => DrawBitmap(
                    connEnd,
                    connEndX,
                    connEndY2,
                    multiplyColor: connEndColor
                ));
            }
        }

        /// <summary>
        /// Side view for Horizontal connections. Inlet and outlet pipes are placed per section with
        /// the same slot math as EnqueueFrontHorizontalConnections, and each gets an optional
        /// connection end on its left.
        /// </summary>
        private void EnqueueSideHorizontalConnections(MaterialType pipesMat, bool isTopInlet, int stackedSections,
                                                      int inletsCount, int outletsCount, ConnectionEndType connEndType,
                                                      MaterialType connEndMat, bool hasVent)
        {
            if (stackedSections <= 0) return;

            // Sections follow each other with no StackedGap.
            float pipeSpacing = 820f / stackedSections;
            int zIndex = ZIndex.SideConnectionsFront;
            float startX = LEFT_HEADERS_X;
            SKBitmap inlet = HORIZONTAL_PIPE_SIDE_2;
            // Outlets reuse the inlet bitmap flipped upside down.
            SKBitmap outlet = FlipVertical(HORIZONTAL_PIPE_SIDE_2);
            SKColor pipeColor = MATERIALS_COLOR_MAP[pipesMat];
            SKBitmap connEnd = null;
            SKColor connEndColor = default;
            // Room left in a slot after one pipe; the second pipe sits at its bottom.
            float headerHeight = pipeSpacing - inlet.Height;

            if (connEndType != ConnectionEndType.__)
            {
                connEnd = SIDE_CONN_ENDS_MAP[connEndType];
                connEndColor = MATERIALS_COLOR_MAP[connEndMat];
            }

            for (int i = 0; i < stackedSections; i++)
            {
                float offsetY = Layout.HeadersStartY + i * pipeSpacing;
                float pipeTopY = offsetY + headerHeight;

                // Same placement as in the front view: a top inlet sits at the slot top, otherwise
                // 45 below the bottom pipe position.
                float inletY = isTopInlet
                    ? offsetY
                    : pipeTopY + Layout.ConnectionEndYOffset + Layout.ConnectionPipeYOffset;

                // A top-inlet outlet sits at the slot bottom, otherwise 45 above the slot top.
                float outletY = isTopInlet
                    ? pipeTopY
                    : offsetY - Layout.ConnectionEndYOffset - Layout.ConnectionPipeYOffset;

                bool connOnTop = isTopInlet;
                bool outletConnOnTop = !isTopInlet;

                if (i < inletsCount)
                {
                    float cachedInletY = inletY;
                    Enqueue(() => DrawBitmap(
                        inlet,
                        startX,
                        cachedInletY,
                        multiplyColor: pipeColor
                    ), zIndex);

                    if (connEnd != null)
                    {
                        float connEndX = startX - connEnd.Width;
                        // A top connection places the end 35 above the inlet's top. A bottom one
                        // aligns the end's bottom to the pipe's bottom less 40, then moves it down
                        // 28.
                        float connEndY = connOnTop ? inletY - Layout.ConnectionEndYOffset + Layout.ConnectionPipeYOffset : inletY + inlet.Height - Layout.ConnectionEndYOffset - connEnd.Height + Layout.SideConnectionEndFineYOffset;
                        float cachedConnEndX = connEndX;
                        float cachedConnEndY = connEndY;
                        Enqueue(() => DrawBitmap(
                            connEnd,
                            cachedConnEndX,
                            cachedConnEndY,
                            multiplyColor: connEndColor
                        ), zIndex);
                    }
                }

                if (i < outletsCount)
                {
                    float cachedOutletY = outletY;
                    Enqueue(() => DrawBitmap(
                        outlet,
                        startX,
                        cachedOutletY,
                        multiplyColor: pipeColor
                    ), zIndex);

                    if (connEnd != null)
                    {
                        float connEndX = startX - connEnd.Width;
                        // The outlet end is placed from the opposite side using the same 40, 5 and
                        // 28 offsets.
                        float connEndY = outletConnOnTop
                            ? outletY + Layout.ConnectionEndYOffset - Layout.SideConnectionEndFineYOffset
                            : outletY + outlet.Height - connEnd.Height + Layout.ConnectionEndYOffset - Layout.ConnectionPipeYOffset;
                        float cachedConnEndX = connEndX;
                        float cachedConnEndY = connEndY;
                        Enqueue(() => DrawBitmap(
                            connEnd,
                            cachedConnEndX,
                            cachedConnEndY,
                            multiplyColor: connEndColor
                        ), zIndex);
                    }
                }
            }
        }

        #endregion

        #region Distributors

        private void DrawDistributors(He2DRenderInputs inputs)
        {
            DrawDistributorsSide(inputs);
            DrawDistributorsFront(inputs);
        }

        /// <summary>
        /// Draws side-view distributors at x 270, one per stacked section, up to the gas circuit
        /// count.
        /// </summary>
        private void DrawDistributorsSide(He2DRenderInputs inputs)
        {
            MaterialType distMat = inputs.DistributorMaterial;
            bool isInletYUpOrLeft = inputs.IsInletYUpOrLeft;
            bool hasInlets = inputs.InletsCount > 0;
            // Outdoor condensers use the vertically flipped distributor unless they have inlets
            // with the inlet at the top or left.
            bool hasFlippedDist = inputs.TypeGroup == HeatExchangerGroup.Condensers_installed_outdoor && !(hasInlets && isInletYUpOrLeft);
            int stackedSectionsCount = inputs.StackedSectionsCount;
            int gasCircuitsCount = inputs.GasCircuitsCount;

            // Guards the divisions below; zero or negative sections draw nothing.
            if (stackedSectionsCount <= 0)
            {
                return;
            }

            // Undefined has no colour in the material map, so no distributor is drawn for it.
            if (distMat != MaterialType.Undefined)
            {
                SKColor distribColor = MATERIALS_COLOR_MAP[distMat];
                // Share of the 820-unit span per section, as for the headers.
                float pipeSpacing = 820f / stackedSectionsCount;
                float distributorSpanWidth = DISTRIBUTOR_SIDE.Width;
                SKBitmap distrib = hasFlippedDist ? FlipVertical(DISTRIBUTOR_SIDE) : DISTRIBUTOR_SIDE;

                // distrib side non ha ripetizioni in profondita
                for (int i = 0; i < gasCircuitsCount; i++)
                {
                    // Only circuits in the first column (i below the section count) are drawn,
                    // since the side view shows no depth. Extra circuits are skipped, and gridRow
                    // is always 0 for the ones drawn.
                    int gridCol = i % stackedSectionsCount;
                    int gridRow = i / stackedSectionsCount;

                    if (gridRow != 0)
                        continue;

                    float newOffsetX = Layout.DistributorEndX - (gridRow * distributorSpanWidth + Layout.DistributorEdgePadding);
                    // Moves by one slot plus gap per section, then by half of (slot minus half the
                    // bitmap height); Height / 2 is integer division. For example, 1 section and a
                    // 100-high bitmap give 335 + (820 - 50) / 2 = 720.
                    float newOffsetY = Layout.HeadersStartY + gridCol * (pipeSpacing + Layout.StackedGap)+ (pipeSpacing - DISTRIBUTOR_SIDE.Height / 2) / 2;

                    Enqueue(() => DrawBitmap(
                            distrib,
                            newOffsetX,
                            newOffsetY,
                            multiplyColor: distribColor), ZIndex.Accessories);
                }
            }
        }

        /// <summary>
        /// Front-view distributors in columns next to the headers. Dry_12 exchangers split them
        /// into an inner group (one per inlet) and an outer group (the remaining circuits).
        /// </summary>
        private void DrawDistributorsFront(He2DRenderInputs inputs)
        {
            MaterialType distMat = inputs.DistributorMaterial;

            if (distMat != MaterialType.Undefined)
            {
                bool sideIsLeftOrBottom = inputs.IsInletXLeftOrBottom;
                bool isInletYUpOrLeft = inputs.IsInletYUpOrLeft;
                bool hasFlippedDist = inputs.TypeGroup == HeatExchangerGroup.Condensers_installed_outdoor && !(inputs.InletsCount > 0 && isInletYUpOrLeft);

                WpHeadersOrientation orientation = inputs.HeadersOrientation;
                // Only SameFacing with the inlet set on the left or bottom shifts the distributor
                // columns to the right.
                bool onFirstHeaders = sideIsLeftOrBottom && orientation == WpHeadersOrientation.SameFacing;
                int stackedSectionsCount = inputs.StackedSectionsCount;
                int interlacedSectionsCount = inputs.InterlacedSectionsCount;

                if (stackedSectionsCount <= 0)
                    return;

                SKColor distribColor = MATERIALS_COLOR_MAP[distMat];
                SKBitmap distrib = DISTRIBUTOR_FRONT;
                float headersSpanWidth = ARROW_WINGS_LEN + FRONT_HEADER.Width + ARROW_WINGS_LEN;
                float distributorSpanWidth = headersSpanWidth;
                float pipeSpacing = 820f / stackedSectionsCount;   // col per riga
                // Inner distributors exist only for the Dry_12 code, one per inlet; other codes
                // put all circuits in the outer group.
                int innerDistrib = (inputs.TypeCode == HeatExchangerCode.Dry_12) ? inputs.InletsCount : 0;
                // Can be negative when inlets outnumber gas circuits; the loop below then draws
                // nothing.
                int outerDistrib = inputs.GasCircuitsCount - innerDistrib;
                // With the shift, inner columns start after the interlaced sections and outer
                // columns after the inner ones too. For example, 1 interlaced section and 2 inner
                // distributors put the outer set 3 column spans from the origin.
                float innerOffset = Layout.GetFrontOriginX(inputs) + (onFirstHeaders ? headersSpanWidth * interlacedSectionsCount : 0f);
                float outerOffset = Layout.GetFrontOriginX(inputs) +(onFirstHeaders ? headersSpanWidth * (interlacedSectionsCount + innerDistrib) : 0f);

                // A Fronte orientation rotates the bitmap 90 degrees and ignores the flip;
                // otherwise the flip rule from the side view applies.
                distrib = inputs.Orientation == WpOrientation.Fronte ? Rotate(distrib, DEG_90) : hasFlippedDist ? FlipVertical(distrib) : distrib;
                // (a) Distributor INTERNI
                for (int g = 0; g < innerDistrib; g++)
                {
                    // Fill order is the same as for the headers: down the sections first, then one
                    // column to the right.
                    int gridCol = g % stackedSectionsCount;
                    int gridRow = g / stackedSectionsCount;
                    float newOffsetX = innerOffset + gridRow * distributorSpanWidth;
                    float newOffsetY = Layout.HeadersStartY + gridCol * (pipeSpacing + Layout.StackedGap) + (pipeSpacing - DISTRIBUTOR_FRONT.Height / 2) / 2;
                    Enqueue(() => DrawBitmap(distrib, newOffsetX, newOffsetY, multiplyColor: distribColor), ZIndex.Accessories);
                }
                // (b) Distributor ESTERNI
                for (int g = 0; g < outerDistrib; g++)
                {
                    int gridCol = g % stackedSectionsCount;
                    int gridRow = g / stackedSectionsCount;
                    float newOffsetX = outerOffset + gridRow * distributorSpanWidth;
                    float newOffsetY = Layout.HeadersStartY + gridCol * (pipeSpacing + Layout.StackedGap) + (pipeSpacing - DISTRIBUTOR_FRONT.Height / 2) / 2;
                    Enqueue(() => DrawBitmap(distrib, newOffsetX, newOffsetY, multiplyColor: distribColor), ZIndex.Accessories);
                }
            }
        }

        #endregion

        #region Supports

        private void DrawSupports(He2DRenderInputs inputs)
        {
            DrawIntermediateTraysSide(inputs);
            DrawHorizontalSupportsSide(inputs);
            DrawVerticalSupportsSide(inputs);
            DrawCornerStiffenersSide(inputs);
        }

        /// <summary>
        /// Horizontal bars evenly spaced over the 1000-unit height from y 250; skipped for vertical
        /// tubes, whose tray count goes to the vertical supports.
        /// </summary>
        private void DrawIntermediateTraysSide(He2DRenderInputs inputs)
        {
            if (inputs.IsVerticalTubes) return;

            int intermediateTraysCount = inputs.IntermediateTraysCount;
            if (intermediateTraysCount > 0)
            {
                // Splitting into count + 1 gaps keeps the bars off the edges. For example, 3 trays
                // give spacing 250 and bars at 500, 750 and 1000.
                int supportsCount = intermediateTraysCount + 1;
                float spacing = 1000f / supportsCount;
                float y = spacing + 250f;
                SKColor color = MATERIALS_COLOR_MAP[inputs.IntermediateTrayMaterial];
                for (int i = 0; i < intermediateTraysCount; i++)
                {
                    float yLocal = y;
                    Enqueue(() => DrawBitmap(HORIZONTAL_SUPPORTS, 460, yLocal, multiplyColor: color), ZIndex.SupportsHorizontal);
                    y += spacing;
                }
            }
        }

        private void DrawHorizontalSupportsSide(He2DRenderInputs inputs)
        {
            // Vertical tubes turn the drawing, so their vertical-support count is drawn as
            // horizontal bars, in the vertical support material.
            int horizontalSupportsCount = inputs.IsVerticalTubes ? inputs.VerticalSupportsCount : inputs.HorizontalSupportsCount;
            if (horizontalSupportsCount > 0)
            {
                int supportsCount = horizontalSupportsCount + 1;
                float spacing = 1000f / supportsCount;
                float y = spacing + 250f;
                SKColor color = MATERIALS_COLOR_MAP[inputs.IsVerticalTubes ? inputs.VerticalSupportMaterial : inputs.HorizontalSupportMaterial];
                for (int i = 0; i < horizontalSupportsCount; i++)
                {
                    float yLocal = y;
                    Enqueue(() => DrawBitmap(HORIZONTAL_SUPPORTS, 460, yLocal, multiplyColor: color), ZIndex.SupportsHorizontal);
                    y += spacing;
                }
            }
        }

        private void DrawVerticalSupportsSide(He2DRenderInputs inputs)
        {
            // With vertical tubes, horizontal supports and intermediate trays become vertical bars
            // here; otherwise the vertical support count is used.
            int verticalSupportsCount = inputs.IsVerticalTubes ? inputs.HorizontalSupportsCount + inputs.IntermediateTraysCount : inputs.VerticalSupportsCount;
            if (verticalSupportsCount > 0)
            {
                int supportsCount = verticalSupportsCount + 1;
                // Spread over the 1500-unit width from x 460. For example, 2 supports give spacing
                // 500 and bars at 960 and 1460.
                float spacing = 1500f / supportsCount;
                float x = spacing + 460;
                // For vertical tubes the colour is the horizontal support material when there is
                // any horizontal support, else the intermediate tray material.
                SKColor color = MATERIALS_COLOR_MAP[inputs.IsVerticalTubes ? (inputs.HorizontalSupportsCount > 0 ? inputs.HorizontalSupportMaterial : inputs.IntermediateTrayMaterial) : inputs.VerticalSupportMaterial];
                for (int i = 0; i < verticalSupportsCount; i++)
                {
                    float xLocal = x;
                    Enqueue(() => DrawBitmap(VERTICAL_SUPPORTS, xLocal, 250, multiplyColor: color), ZIndex.SupportsVertical);
                    x += spacing;
                }
            }
        }

        /// <summary>
        /// One bitmap holds all corner stiffeners, so any count above zero draws it once at the
        /// side origin.
        /// </summary>
        private void DrawCornerStiffenersSide(He2DRenderInputs inputs)
        {
            if (inputs.CornerStiffenersCount > 0)
            {
                SKColor color = MATERIALS_COLOR_MAP[inputs.CornerStiffenerMaterial];
                Enqueue(() => DrawBitmap(ANGULAR_SUPPORTS, 460, 250, multiplyColor: color), ZIndex.SupportsAngular);
            }
        }

        #endregion

        #region Cover Plates

        /// <summary>
        /// Draws side cover plates on the inlet side, the outlet side or both. Their placement
        /// depends on the normalised orientation, and each plate's z-index says whether it is
        /// behind or in front of the air flow.
        /// </summary>
        private void DrawCoverPlates(He2DRenderInputs inputs)
        {
            if (!inputs.HasCoverPlates) return;

            SKColor color = MATERIALS_COLOR_MAP[inputs.CoverPlateMaterial].WithAlpha(COVER_PLATES_ALPHA);
            // Unknown is handled as SameFacing, so it gets the single left plate.
            WpHeadersOrientation normalizedHeadersOrientation = NormalizeHeadersOrientation(inputs.HeadersOrientation);

            bool hasInletSideCoverPlate = inputs.HasInletSideCoverPlate;
            bool hasOutletSideCoverPlate = inputs.HasOutletSideCoverPlate;
            bool hasExternalPlates = inputs.HasExternalPlates;

            SKBitmap img = SIDE_COVER_PLATE_SIDE;
            SKRectI center9Patch = NinePatch.CoverPlate;
            // Behind-air plates get -100, under every part; front plates get +100, over frame and
            // supports.
            int inletBypassIndex = inputs.InletCoverPlateIsBehindAirFlow ? ZIndex.CoverPlateBehindAir : ZIndex.CoverPlateFrontAir;
            int outletBypassIndex = inputs.OutletCoverPlateIsBehindAirFlow ? ZIndex.CoverPlateBehindAir : ZIndex.CoverPlateFrontAir;

            // inlet side
            if (hasInletSideCoverPlate)
            {
                // Vertical tubes get plates rotated into strips across the top and bottom of the
                // body. On the inlet side they always use the front z-index, whatever the inlet
                // flag says.
                if (normalizedHeadersOrientation == AlvaNix.WpHeadersOrientation.Vertical)
                {
                    SKBitmap upperPlate = Rotate(img, DEG_90);
                    SKBitmap lowerPlate = Rotate(img, DEG_N90);

                    // Stretched over 1500 units at the top strip, keeping the rotated image's
                    // height.
                    Enqueue(() => DrawNinePatchBitmap(upperPlate, Layout.SideOriginX, Layout.SideTopStripY, Layout.SideCoreWidth, upperPlate.Height, center9Patch, multiplyColor: color), ZIndex.CoverPlateFrontAir);
                    Enqueue(() => DrawNinePatchBitmap(lowerPlate, Layout.SideOriginX, Layout.SideBottomStripY, Layout.SideCoreWidth, lowerPlate.Height, center9Patch, multiplyColor: color), ZIndex.CoverPlateFrontAir);
                }
                else if (normalizedHeadersOrientation == AlvaNix.WpHeadersOrientation.Sloped)
                {
                    // With external plates on a sloped frame, the plates stretch to the sloped
                    // frame's height.
                    float height = hasExternalPlates ? SIDE_FRAME_EXT_SLOPED_PLATES.Height : img.Height;
                    Enqueue(() => DrawBitmap(img, 1960, 250, multiplyColor: color, 0, height, invertX: true), inletBypassIndex);
                    Enqueue(() => DrawBitmap(img, 270, 250, multiplyColor: color, 0, height), inletBypassIndex);

                    // Internal plates on sloped tubes also get a 115-high bottom strip across the
                    // body.
                    if (!inputs.HasExternalPlates)
                    {
                        SKBitmap horizPlate = Rotate(img, DEG_N90);
                        Enqueue(() => DrawNinePatchBitmap(horizPlate, Layout.SideOriginX, Layout.SideBottomStripY, Layout.SideCoreWidth, 115, center9Patch, multiplyColor: color), inletBypassIndex);
                    }
                }
                else if (normalizedHeadersOrientation == AlvaNix.WpHeadersOrientation.Opposite_2h_inlet_front
                         || normalizedHeadersOrientation == AlvaNix.WpHeadersOrientation.Opposite_2h_inlet_back)
                {
                    // Both opposite layouts cover both sides; the right plate is mirrored.
                    Enqueue(() => DrawBitmap(img, 270, 250, multiplyColor: color), inletBypassIndex);
                    Enqueue(() => DrawBitmap(img, 1960, 250, multiplyColor: color, invertX: true), inletBypassIndex);
                }
                else
                {
                    // The remaining layouts cover only the left (header) side.
                    Enqueue(() => DrawBitmap(img, 270, 250, multiplyColor: color), inletBypassIndex);
                }
            }

            // outlet side
            if (hasOutletSideCoverPlate)
            {
                // On the outlet side vertical-tube strips always use the behind-air z-index.
                if (normalizedHeadersOrientation == AlvaNix.WpHeadersOrientation.Vertical)
                {
                    SKBitmap upperPlate = Rotate(img, DEG_90);
                    SKBitmap lowerPlate = Rotate(img, DEG_N90);

                    Enqueue(() => DrawNinePatchBitmap(upperPlate, Layout.SideOriginX, Layout.SideTopStripY, Layout.SideCoreWidth, upperPlate.Height, center9Patch, multiplyColor: color), ZIndex.CoverPlateBehindAir);
                    Enqueue(() => DrawNinePatchBitmap(lowerPlate, Layout.SideOriginX, Layout.SideBottomStripY, Layout.SideCoreWidth, lowerPlate.Height, center9Patch, multiplyColor: color), ZIndex.CoverPlateBehindAir);
                    // Each outlet branch returns after enqueuing, because the fall-through at the
                    // end is only for the single-sided layouts.
                    return;
                }

                if (normalizedHeadersOrientation == AlvaNix.WpHeadersOrientation.Opposite_2h_inlet_front
                    || normalizedHeadersOrientation == AlvaNix.WpHeadersOrientation.Opposite_2h_inlet_back)
                {
                    Enqueue(() => DrawBitmap(img, 270, 250, multiplyColor: color), outletBypassIndex);
                    Enqueue(() => DrawBitmap(img, 1960, 250, multiplyColor: color, invertX: true), outletBypassIndex);
                    return;
                }

                // Same sloped geometry as on the inlet side, using the outlet's z-index.
                if (normalizedHeadersOrientation == AlvaNix.WpHeadersOrientation.Sloped)
                {
                    float height = hasExternalPlates ? SIDE_FRAME_EXT_SLOPED_PLATES.Height : img.Height;

                    if (!inputs.HasExternalPlates)
                    {
                        SKBitmap horizPlate = Rotate(img, DEG_N90);
                        Enqueue(() => DrawNinePatchBitmap(horizPlate, Layout.SideOriginX, Layout.SideBottomStripY, Layout.SideCoreWidth, 115, center9Patch, multiplyColor: color), outletBypassIndex);
                    }

                    Enqueue(() => DrawBitmap(img, 1960, 250, multiplyColor: color, 0, height, invertX: true), outletBypassIndex);
                    Enqueue(() => DrawBitmap(img, 270, 250, multiplyColor: color, 0, height), outletBypassIndex);
                    return;
                }

                // The remaining layouts: one plate on the left side.
                Enqueue(() => DrawBitmap(img, 270, 250, multiplyColor: color), outletBypassIndex);
            }
        }

        #endregion

        #region Cover Boxes

        private void DrawCoverBoxes(He2DRenderInputs inputs)
        {
            DrawCoverBoxesSide(inputs);
            DrawCoverBoxesFront(inputs);
        }

        /// <summary>
        /// Side cover boxes, all at the accessories z-index (90), shaped by the normalised
        /// orientation.
        /// </summary>
        private void DrawCoverBoxesSide(He2DRenderInputs inputs)
        {
            if (inputs.CoverBoxType == CoverBoxType.None) return;

            SKColor color = MATERIALS_COLOR_MAP[inputs.CoverBoxMaterial].WithAlpha(COVER_BOXES_ALPHA);
            AlvaNix.WpHeadersOrientation norm = NormalizeHeadersOrientation(inputs.HeadersOrientation);

            // Vertical tubes get the box rotated into top and bottom strips across the body.
            if (norm == AlvaNix.WpHeadersOrientation.Vertical)
            {
                SKBitmap img = Rotate(SIDE_COVER_BOX_HEADERS, DEG_90);
                SKRectI center9Patch = NinePatch.CoverBox;
                Enqueue(() => DrawNinePatchBitmap(img, Layout.SideOriginX, Layout.SideTopStripY, Layout.SideCoreWidth, img.Height, center9Patch, multiplyColor: color), ZIndex.Accessories);
                Enqueue(() => DrawNinePatchBitmap(img, Layout.SideOriginX, Layout.SideBottomStripY, Layout.SideCoreWidth, img.Height, center9Patch, multiplyColor: color), ZIndex.Accessories);
            }
            else if (norm == AlvaNix.WpHeadersOrientation.Sloped)
            {
                // With external plates on sloped tubes the boxes are 15 taller than the sloped
                // frame; otherwise they keep their own height.
                float height = inputs.HasExternalPlates ? SIDE_FRAME_EXT_SLOPED_PLATES.Height + 15 : SIDE_COVER_BOX_HEADERS.Height;
                Enqueue(() => DrawBitmap(SIDE_COVER_BOX_HEADERS, Layout.SideLeftExtensionX, Layout.SideExtensionsY, multiplyColor: color, 0, height), ZIndex.Accessories);
                Enqueue(() => DrawBitmap(SIDE_COVER_BOX_HEADERS, Layout.SideRightExtensionX, Layout.SideExtensionsY, multiplyColor: color, 0, height), ZIndex.Accessories);
            }
            else if (norm == AlvaNix.WpHeadersOrientation.SameFacing)
            {
                Enqueue(() => DrawBitmap(SIDE_COVER_BOX_HEADERS, Layout.SideLeftExtensionX, Layout.SideExtensionsY, multiplyColor: color), ZIndex.Accessories);
                Enqueue(() => DrawBitmap(SIDE_COVER_BOX_BENDS, Layout.SideRightExtensionX, Layout.SideExtensionsY, multiplyColor: color), ZIndex.Accessories);
            }
            else
            {
                Enqueue(() => DrawBitmap(SIDE_COVER_BOX_HEADERS, Layout.SideLeftExtensionX, Layout.SideExtensionsY, multiplyColor: color), ZIndex.Accessories);
                Enqueue(() => DrawBitmap(SIDE_COVER_BOX_HEADERS, Layout.SideRightExtensionX, Layout.SideExtensionsY, multiplyColor: color), ZIndex.Accessories);
            }
        }

        /// <summary>
        /// Front cover box sized to the front frame, placed by orientation.
        /// </summary>
        private void DrawCoverBoxesFront(He2DRenderInputs inputs)
        {
            if (inputs.CoverBoxType == CoverBoxType.None) return;

            var norm = NormalizeHeadersOrientation(inputs.HeadersOrientation);
            SKColor color = MATERIALS_COLOR_MAP[inputs.CoverBoxMaterial].WithAlpha(COVER_BOXES_ALPHA);
            float x = Layout.GetFrontCoverBoxX(inputs);
            SKBitmap img = SIDE_COVER_BOX_HEADERS;
            SKRectI center9Patch = NinePatch.CoverBox;
            // Passing DropEliminatorType.None leaves the drop eliminator width out, and 20 more is
            // taken off, so the box is narrower than the frame.
            float width = GetFrontFrameWidth(inputs.HeadersOrientation,
                DropEliminatorType.None,
                inputs.InterlacedSectionsCount)
                - Layout.FrontCoverBoxWidthInset;

            // Vertical tubes get a strip whose bottom touches y 250 and another at y 1250,
            // matching the side strips.
            if (norm == AlvaNix.WpHeadersOrientation.Vertical)
            {
                img = Rotate(SIDE_COVER_BOX_HEADERS, DEG_90);
                float y1 = 250 - img.Height;
                float y2 = 1250;
                float height = img.Height;
                Enqueue(() => DrawNinePatchBitmap(img, x, y1, width, height, center9Patch, multiplyColor: color), ZIndex.Accessories);
                Enqueue(() => DrawNinePatchBitmap(img, x, y2, width, height, center9Patch, multiplyColor: color), ZIndex.Accessories);
            }
            else if (norm == AlvaNix.WpHeadersOrientation.Sloped)
            {
                // The sloped height matches the side cover boxes, starting at y 270.
                float height = inputs.HasExternalPlates ? SIDE_FRAME_EXT_SLOPED_PLATES.Height + 15 : SIDE_COVER_BOX_HEADERS.Height;
                Enqueue(() => DrawNinePatchBitmap(img, x, 270, width, height, center9Patch, multiplyColor: color), ZIndex.Accessories);
            }
            else
            {
                // Other layouts get one box at the top of the front view, with the bitmap's
                // natural height.
                Enqueue(() => DrawNinePatchBitmap(img, x, Layout.FrontOriginY, width, img.Height, center9Patch, multiplyColor: color), ZIndex.Accessories);
            }
        }

        #endregion

        #region Drip Tray

        private void DrawDripTray(He2DRenderInputs inputs)
        {
            DrawDripTraySide(inputs);
            DrawDripTrayFront(inputs);
        }

        /// <summary>
        /// Side drip tray, stretched along the bottom of the side view.
        /// </summary>
        private void DrawDripTraySide(He2DRenderInputs inputs)
        {
            if (inputs.DripTrayType == DripTrayType.None) return;

            // None1 to None3 and the two named types have images; any type missing from the map
            // draws nothing.
            if (!SIDE_DRIP_TRAYS_MAP.TryGetValue(inputs.DripTrayType, out SKBitmap bmp))
                return;

            SKBitmap dripTray = bmp;
            SKColor color = MATERIALS_COLOR_MAP[inputs.DripTrayMaterial];
            bool hasCoverBox = inputs.CoverBoxType != CoverBoxType.None;
            // The base length grows by the header box width when headers are on both sides, or by
            // the bends box width when only a cover box is present.
            float width = Layout.DripTrayBaseWidth + (inputs.HasOppositeHeaders
                ? SIDE_COVER_BOX_HEADERS.Width
                : ((hasCoverBox ? SIDE_COVER_BOX_BENDS.Width : 0)));

            Enqueue(() => DrawNinePatchBitmap(dripTray, Layout.DripTraySideX, Layout.DripTrayY, width, dripTray.Height, NinePatch.DripTraySide, multiplyColor: color), ZIndex.DripTray);
        }

        /// <summary>
        /// Front drip tray built from five slices, overhanging the front frame on each side by the
        /// type's depth offset.
        /// </summary>
        private void DrawDripTrayFront(He2DRenderInputs inputs)
        {
            DripTrayType dripTrayType = inputs.DripTrayType;
            if (dripTrayType == DripTrayType.None) return;

            // None has already returned, but a type with no entry would also return here.
            if (!FRONT_DRIP_TRAYS_MAP.TryGetValue(inputs.DripTrayType, out var dripTrayLods))
                return;

            SKColor color = MATERIALS_COLOR_MAP[inputs.DripTrayMaterial];
            WpHeadersOrientation orientation = NormalizeHeadersOrientation(inputs.HeadersOrientation);
            var (sx, ct1, ct2, ct3, dx, depthOffset) = dripTrayLods;
            // For example, a Standard tray (offset 10) under a 240-wide frame is 260 wide and
            // starts 10 left of the frame.
            float width = GetFrontFrameWidth(orientation, inputs.DropEliminatorType, inputs.InterlacedSectionsCount) + depthOffset * 2f;
            float x = Layout.GetFrontFrameX(inputs) - depthOffset;
            float y = Layout.DripTrayY;
            // Enqueued at z-index 110, over everything except the quotes.
            Enqueue(() => Draw5HPartsBitmap(sx, ct1, ct2, ct3, dx, x, y, width, multiplyColor: color), ZIndex.DripTray);
        }

        #endregion

        #region Defrost Resistors

        private void DrawDefrostResistors(He2DRenderInputs inputs)
        {
            if (inputs.DrawDefrostResistors)
            {
                SKBitmap img;

                // Same orientation choice as the tubes, all drawn at the side origin at z-index
                // 15, between tubes and fins.
                switch (inputs.HeadersOrientation)
                {
                    case WpHeadersOrientation.Vertical:
                        img = DEFROST_RESISTORS_VERTICAL;
                        break;

                    case WpHeadersOrientation.Sloped:
                        img = DEFROST_RESISTORS_SLOPED;
                        break;

                    default:
                        img = DEFROST_RESISTORS_HORIZONTAL;
                        break;
                }

                Enqueue(() => DrawBitmap(
                    img,
                    Layout.SideOriginX,
                    Layout.SideOriginY
                ), ZIndex.DefrostResistors);
            }
        }

        #endregion

        #region Drop Eliminator

        /// <summary>
        /// Front-view drop eliminator drawn at the headers' top row, tinted with its material.
        /// </summary>
        private void DrawDropEliminator(He2DRenderInputs inputs)
        {
            if (inputs.DropEliminatorType != DropEliminatorType.None)
            {
                MaterialType material = inputs.DropEliminatorMaterial;
                SKColor color = MATERIALS_COLOR_MAP[material];
                float frameWidth = GetFrontFrameWidth(inputs.HeadersOrientation, inputs.DropEliminatorType, inputs.InterlacedSectionsCount);
                // Its right edge ends up 70 left of front origin plus frame width, which is 30
                // inside the frame's right edge, since the frame starts 40 left of the origin.
                float x = Layout.GetFrontOriginX(inputs) + frameWidth - FRONT_DROP_ELIMINATOR.Width - Layout.DropEliminatorRightPad;

                Enqueue(() => DrawBitmap(
                    FRONT_DROP_ELIMINATOR,
                    x,
                    Layout.HeadersStartY,
                    multiplyColor: color
                ), ZIndex.Accessories);
            }
        }

        #endregion

        #region Quotes

        /// <summary>
        /// Builds one QuoteContext and enqueues every quote. Each quote method either returns early
        /// when its quote does not apply or enqueues one closure at z-index 200, which runs after
        /// the parts are painted.
        /// </summary>
        private void DrawQuotes(He2DRenderInputs inputs)
        {
            // The context is built now, while the parts are only queued; it holds no pixel data,
            // only layout values.
            var ctx = new QuoteContext(inputs);

            DrawQuoteFTA(inputs, ctx);
            DrawQuoteA(inputs, ctx);
            DrawQuoteFTB(inputs, ctx);
            DrawQuoteB(inputs, ctx);
            DrawQuoteM(inputs, ctx);
            DrawQuoteD(inputs, ctx);
            DrawQuoteS1(inputs, ctx);
            DrawQuoteS2(inputs, ctx);
            DrawQuoteSDepth(inputs, ctx);
            DrawQuoteP1(inputs, ctx);
            DrawQuoteP2(inputs, ctx);
            DrawQuoteX1(inputs, ctx);
            DrawQuoteX(inputs, ctx);
            DrawQuoteX2(inputs, ctx);
            DrawQuoteY1(inputs, ctx);
            DrawQuoteY(inputs, ctx);
            DrawQuoteY2(inputs, ctx);
            DrawQuoteDripTrayVentOD(inputs, ctx);
            DrawQuoteDistributorOD(inputs, ctx);
            DrawQuoteVerticalUpOD(inputs, ctx);
            DrawQuoteInletOD(inputs, ctx);
            DrawQuoteOutletOD(inputs, ctx);
        }

        /// <summary>
        /// Overall length dimension above the side view. Each tail is measured by a downward ray
        /// from 10 inside its end, and 140 is used when a ray finds nothing.
        /// </summary>
        private void DrawQuoteFTA(He2DRenderInputs inputs, QuoteContext ctx)
{
    Enqueue(() =>
    {
        // Vertical tubes measure the body from 460 to 1960; other layouts run from the left quote
        // end to the right cover or header end.
        float startX = ctx.isVerticalTubes ? Layout.SideOriginX : ctx.leftQuoteMEndX;
        float endX = ctx.isVerticalTubes ? Layout.SideRightExtensionX : ctx.ftaQuoteEndX;
        // Row 100, raised 80 for vertical tubes and 90 for vertical-up connections, then lowered
        // 30 in the vertical-up case. Vertical tubes with vertical-up connections end at 100 - 80
        // - 90 + 30 = -40.
        float arrowY = QuoteLayout.FtaBaseY - ctx.offsetYForHorizHeaders2 - ctx.topQuotesOffsetY + (ctx.isVerticalUpConnections ? QuoteLayout.VerticalUpFtaLowerOffsetY : 0f);

        // For vertical tubes only the frame stops the ray; otherwise headers, distributors and
        // covers do too, so the tail stops at the first of them.
        SKColor[] hits = ctx.isVerticalTubes
            ? new[] { ctx.frameHitColor }
            : new[] { ctx.headersHitColor, ctx.distributorsHitColor, ctx.coverBoxesHitColor, ctx.coverPlates1HitColor, ctx.coverPlates2HitColor, ctx.frameHitColor };

        // Angle 0 sends the ray straight down from the quote line.
        float startRay = RaycastLength(startX + Layout.QuoteArrowClearance, arrowY, 0f, hits);
        float endRay = RaycastLength(endX - Layout.QuoteArrowClearance, arrowY, 0f, hits);
        // The -5 leaves a small gap above the part. An infinite or NaN length means no hit, so the
        // 140 default is used.
        float startTail = (!float.IsInfinity(startRay) && !float.IsNaN(startRay)) ? (startRay - 5f) : 140f;
        float endTail = (!float.IsInfinity(endRay) && !float.IsNaN(endRay)) ? (endRay - 5f) : 140f;

        // Vertical tubes swap the labels, so this horizontal quote shows the overall height as
        // FTB.
        string quoteLabel = ctx.isVerticalTubes
            ? $"FTB {Math.Round(inputs.OverallHeight, 1)}"
            : $"FTA {Math.Round(inputs.OverallLength, 1)}";
        DrawQuote(quoteLabel, startX, arrowY, endX, arrowY, 0f, startTail, endTail, true, SKTextAlign.Center);
    }, ZIndex.Quotes);
}

/// <summary>
/// Finned length quote from x 580 on the main row, with both tails set by one downward ray from the
/// midpoint to the frame colour.
/// </summary>
private void DrawQuoteA(He2DRenderInputs inputs, QuoteContext ctx)
{
    Enqueue(() =>
    {
        float startX = 580f;
        // Ends 240 short of the horizontal fins image's right edge.
        float endX = 580f + FINS_HORIZONTAL.Width - QuoteLayout.WingLarge;
        float arrowY = QuoteLayout.RowMainY - ctx.offsetYForHorizHeaders2;

        // The same length serves both tails, so both ends reach equally far down.
        float tail = RaycastLength((startX + endX) / 2f, arrowY, 0f, new[] { ctx.frameHitColor }) - 5f;

        string quoteLabel = ctx.isVerticalTubes
            ? $"B {Math.Round(inputs.FinnedHeight, 1)}"
            : $"A {Math.Round(inputs.FinnedLength, 1)}";
        DrawQuote(quoteLabel, startX, arrowY, endX, arrowY, 0f, tail, tail, true, SKTextAlign.Center);
    }, ZIndex.Quotes);
}

/// <summary>
/// Overall height quote on the right of the side view, 120 right of the vertical quote base, from
/// the body top to the bottom strip.
/// </summary>
private void DrawQuoteFTB(He2DRenderInputs inputs, QuoteContext ctx)
{
    Enqueue(() =>
    {
        float offsetX_lato = Layout.GetSideVerticalQuotesBaseX(inputs) + 120f;
        float offsetY_lato = Layout.SideOriginY;

        // External plates on sloped tubes lower the bottom by 110, the extra height of sloped
        // shoulders.
        float FTBsx = Layout.SideBottomStripY + (inputs.HasExternalPlates && ctx.isSlopedTubes ? Layout.SideShouldersSlopedHeight - Layout.SideShouldersHeight : 0);

        // DEG_90 sends the ray left toward the frame, while DrawQuote's DEG_N90 draws the tails to
        // the left as well.
        float startTail = RaycastLength(offsetX_lato, (offsetY_lato + FTBsx) / 2f, DEG_90, new[] { ctx.frameHitColor }) - 5f;

        string quoteLabel = ctx.isVerticalTubes
            ? $"FTA {Math.Round(inputs.OverallLength, 1)}"
            : $"FTB {Math.Round(inputs.OverallHeight, 1)}";
        // Vertical tubes swap the labels, so this vertical quote shows the overall length as FTA.
        DrawQuote(quoteLabel, offsetX_lato, offsetY_lato, offsetX_lato, FTBsx, DEG_N90, startTail, startTail, true, SKTextAlign.Center);
    }, ZIndex.Quotes);
}

/// <summary>
/// Finned height quote on the side vertical base, from 330 to 1170, with both tails set by one
/// leftward ray to the frame.
/// </summary>
private void DrawQuoteB(He2DRenderInputs inputs, QuoteContext ctx)
{
    Enqueue(() =>
    {
        float arrowStartX = Layout.GetSideVerticalQuotesBaseX(inputs);

        float arrowYTop = 330f;
        float arrowYBottom = 1170;

        // The probe is at the middle of the span, y 750.
        float endTail = RaycastLength(arrowStartX, (arrowYTop + arrowYBottom) / 2f, DEG_90, new[] { ctx.frameHitColor }) - 5f;

        string quoteLabel = ctx.isVerticalTubes
            ? $"A {Math.Round(inputs.FinnedLength, 1)}"
            : $"B {Math.Round(inputs.FinnedHeight, 1)}";
        DrawQuote(quoteLabel, arrowStartX, arrowYTop, arrowStartX, arrowYBottom, DEG_N90, endTail, endTail, true, SKTextAlign.Center);
    }, ZIndex.Quotes);
}

/// <summary>
/// Top folder quote from the body top, or for vertical tubes from the top envelope, down to y 330.
/// A leftward ray sets the tails, and 200 is used when it finds nothing.
/// </summary>
private void DrawQuoteS1(He2DRenderInputs inputs, QuoteContext ctx)
{
    Enqueue(() =>
    {
        float arrowStartX = Layout.GetSideVerticalQuotesBaseX(inputs);
        // For vertical tubes the top also moves up to the cover strips when covers exist.
        float arrowYTop = ctx.isVerticalTubes ? GetVerticalTubesTopEnvelopeY(ctx) : Layout.SideOriginY;
        float arrowYBottom = 330f;

        SKColor[] rayHits = ctx.isVerticalTubes
            ? GetVerticalTubesFrameQuoteHitColors(ctx)
            : new[] { ctx.frameHitColor };

        // Vertical tubes probe at the fixed y 290; other layouts probe at the span's middle.
        float probeY = ctx.isVerticalTubes
            ? 290f
            : (arrowYTop + arrowYBottom) / 2f;

        float endRay = RaycastLength(arrowStartX, probeY, DEG_90, rayHits);

        // An infinite or NaN length means no hit, so the 200 default is used.
        float endTail = (!float.IsInfinity(endRay) && !float.IsNaN(endRay))
            ? (endRay - 5f)
            : 200f;

        // Vertical tubes show the header plate folder value as P1 in place of S1.
        string quoteLabel = ctx.isVerticalTubes
            ? $"P₁{Math.Round(inputs.HeadersPlateFolderLength, 1)}"
            : $"S₁{Math.Round(inputs.TopFolderLength, 1)}";

        // Non-vertical labels are left-aligned on a line extended 200 before its start.
        DrawQuote(
            quoteLabel,
            arrowStartX,
            arrowYTop,
            arrowStartX,
            arrowYBottom,
            DEG_N90,
            endTail,
            endTail,
            true,
            ctx.isVerticalTubes ? SKTextAlign.Center : SKTextAlign.Left,
            leftWing: ctx.isVerticalTubes ? 0f : 200f
        );
    }, ZIndex.Quotes);
}

/// <summary>
/// Bottom folder quote from y 1170 down to the shoulder bottom, or for vertical tubes to the bottom
/// envelope, with the same ray and 200 fallback as S1.
/// </summary>
private void DrawQuoteS2(He2DRenderInputs inputs, QuoteContext ctx)
{
    Enqueue(() =>
    {
        float arrowStartX = Layout.GetSideVerticalQuotesBaseX(inputs);
        float arrowYTop = Layout.SideShoulderBottomY;
        // Sloped tubes reach 1170 + 190 = 1360; other layouts reach 1170 + 80 = 1250.
        float arrowYBottom = ctx.isVerticalTubes
            ? GetVerticalTubesBottomEnvelopeY(ctx)
            : (1170 + (ctx.isSlopedTubes ? Layout.SideShouldersSlopedHeight : LABEL_FONT_SIZE));

        SKColor[] rayHits = ctx.isVerticalTubes
            ? GetVerticalTubesFrameQuoteHitColors(ctx)
            : new[] { ctx.frameHitColor };

        // Vertical tubes probe at the fixed y 1210; other layouts probe at the span's middle.
        float probeY = ctx.isVerticalTubes
            ? 1210f
            : (arrowYTop + arrowYBottom) / 2f;

        float endRay = RaycastLength(arrowStartX, probeY, DEG_90, rayHits);

        float endTail = (!float.IsInfinity(endRay) && !float.IsNaN(endRay))
            ? (endRay - 5f)
            : 200f;

        string quoteLabel = ctx.isVerticalTubes
            ? $"P₂{Math.Round(ctx.has2SidesHeaders ? inputs.HeadersPlateFolderLength : inputs.BottomBendStdHeight, 1)}"
            : $"S₂{Math.Round(inputs.BottomFolderLength, 1)}";

        // The label is centred for vertical and sloped tubes and right-aligned otherwise.
        // Non-vertical lines are extended 200 past their end.
        DrawQuote(
            quoteLabel,
            arrowStartX,
            arrowYTop,
            arrowStartX,
            arrowYBottom,
            DEG_N90,
            endTail,
            endTail,
            true,
            (ctx.isVerticalTubes || ctx.isSlopedTubes) ? SKTextAlign.Center : SKTextAlign.Right,
            rightWing: ctx.isVerticalTubes ? 0f : 200f
        );
    }, ZIndex.Quotes);
}

/// <summary>
/// Left plate folder quote below the side view, from x 460 to 580 on row 1435, with tails reaching
/// up to the frame.
/// </summary>
private void DrawQuoteP1(He2DRenderInputs inputs, QuoteContext ctx)
{
    Enqueue(() =>
    {
        float offsetX_front_negative = 460;
        float arrowStartX = 580;
        float arrowYSym = QuoteLayout.QuoteSY;

        // Angle 180 sends the ray straight up from x 520, the span's midpoint.
        float P2end = RaycastLength(
            (offsetX_front_negative + arrowStartX) / 2f,
            arrowYSym,
            180f,
            new[] { ctx.frameHitColor }
        ) - 5f;

        string quoteLabel = ctx.isVerticalTubes
            ? $"S₁{Math.Round(inputs.TopFolderLength, 1)}"
            : $"P₁{Math.Round(inputs.HeadersPlateFolderLength, 1)}";
        // DrawQuote at -180 draws the tails upward as well, with the label right-aligned on a line
        // extended 200 past its end.
        DrawQuote(quoteLabel, offsetX_front_negative, arrowYSym, arrowStartX, arrowYSym, -180f, P2end, P2end, true, SKTextAlign.Right, rightWing: 200f);
    }, ZIndex.Quotes);
}

/// <summary>
/// Right plate folder quote on the same row, from 1835 across the 120-wide plate to 1955.
/// </summary>
private void DrawQuoteP2(He2DRenderInputs inputs, QuoteContext ctx)
{
    Enqueue(() =>
    {
        float arrowStartX_front = QuoteLayout.P2StartX;
        // Its label is S2 for vertical tubes; otherwise P2, showing the header plate folder length
        // when headers are on both sides and the bottom bend height when not.
        float arrowEndX_front = QuoteLayout.P2StartX + Layout.SidePatesWidth;
        float arrowYSym = QuoteLayout.QuoteSY;

        float P2end = RaycastLength(
            (arrowStartX_front + arrowEndX_front) / 2f,
            arrowYSym,
            180f,
            new[] { ctx.frameHitColor }
        ) - 5f;

        string quoteLabel = ctx.isVerticalTubes
            ? $"S₂{Math.Round(inputs.BottomFolderLength, 1)}"
            : $"P₂{Math.Round(ctx.has2SidesHeaders ? inputs.HeadersPlateFolderLength : inputs.BottomBendStdHeight, 1)}";
        DrawQuote(quoteLabel, arrowStartX_front, arrowYSym, arrowEndX_front, arrowYSym, -180f, P2end, P2end, true, SKTextAlign.Left, leftWing: 200f);
    }, ZIndex.Quotes);
}

        /// <summary>
        /// Header depth quote on the main row. It is skipped for vertical-up connections, whose top
        /// row moves up.
        /// </summary>
        private void DrawQuoteM(He2DRenderInputs inputs, QuoteContext ctx)
        {
            // Vertical-up connections get no M quote at all.
            if (ctx.isVerticalUpConnections)
                return;

            Enqueue(() =>
            {
                // The right side is used only for Plates exchangers whose outlet is on the back,
                // and never for vertical tubes.
                bool leftSide = ctx.isVerticalTubes || (inputs.TypeCode != HeatExchangerCode.Plates || !ctx.isOutletBack);

                float startX = leftSide ? ctx.leftQuoteMStartX : ctx.ftaQuoteEndX;
                float endX = leftSide ? (ctx.isVerticalTubes ? Layout.SideOriginX : ctx.leftQuoteMEndX) : (RIGHT_HEADERS_X + SIDE_HEADER.Width);

                // On the left the line starts further left by the connection-end room; on the
                // right it ends further right by it.
                float quoteStartX = startX - (leftSide ? ctx.connEndOffsetX : 0);
                float quoteEndX = endX + (leftSide ? 0 : ctx.connEndOffsetX);

                float arrowY = QuoteLayout.RowMainY - ctx.offsetYForHorizHeaders2;

                // For vertical tubes the rays stop on headers, connection ends or frame; otherwise
                // on headers or any cover.
                SKColor[] hits = ctx.isVerticalTubes
                    ? new[] { ctx.headersHitColor, ctx.connectionEndsHitColor, ctx.frameHitColor }
                    : new[] { ctx.headersHitColor, ctx.coverBoxesHitColor, ctx.coverPlates1HitColor, ctx.coverPlates2HitColor };

                // Probes sit 20 right of each end on the left side and 20 left of each end on the
                // right.
                float startRay = RaycastLength(startX + (leftSide ? ARROW_WINGS_LEN : -20), arrowY, 0f, hits);
                float endRay = RaycastLength(endX + (leftSide ? ARROW_WINGS_LEN : -20), arrowY, 0f, hits);

                float startTail = (!float.IsInfinity(startRay) && !float.IsNaN(startRay)) ? (startRay - 5f) : 140f;
                float endTail = (!float.IsInfinity(endRay) && !float.IsNaN(endRay)) ? (endRay - 5f) : 140f;

                // A left quote is left-aligned with a 100 line extension before its start; a right
                // quote is centred with none.
                DrawQuote($"M {Math.Round(inputs.QuoteM, 1)}", quoteStartX, arrowY, quoteEndX, arrowY, 0f, startTail, endTail, true, leftSide ? SKTextAlign.Left : SKTextAlign.Center, leftSide ? 100f : 0f);
            }, ZIndex.Quotes);
        }

        /// <summary>
        /// Distance from the left quote end to x 580. It is skipped for tube headers and vertical
        /// tubes.
        /// </summary>
        private void DrawQuoteD(He2DRenderInputs inputs, QuoteContext ctx)
        {
            // Tube headers and vertical tubes get no D quote.
            if (ctx.isTubeHeader || ctx.isVerticalTubes)
                return;

            Enqueue(() =>
            {
                // Starts where M ends on the left, so M and D form one chain along the row.
                float startX = ctx.leftQuoteMEndX;
                float endX = 580f;
                float arrowY = QuoteLayout.RowMainY - ctx.topQuotesOffsetY;

                // Both ends stop on the first header, distributor, cover or frame pixel below
                // them. With no hit the length stays infinite.
                float arrowLenStart = RaycastLength(startX + Layout.QuoteArrowClearance, arrowY, 0f, new[] { ctx.headersHitColor, ctx.distributorsHitColor, ctx.coverBoxesHitColor, ctx.coverPlates1HitColor, ctx.coverPlates2HitColor, ctx.frameHitColor }) - 5f;
                float arrowLenEnd = RaycastLength(endX - Layout.QuoteArrowClearance, arrowY, 0f, new[] { ctx.headersHitColor, ctx.distributorsHitColor, ctx.coverBoxesHitColor, ctx.coverPlates1HitColor, ctx.coverPlates2HitColor, ctx.frameHitColor }) - 5f;

                DrawQuote($"D {Math.Round(inputs.QuoteD, 1)}", startX, arrowY, endX, arrowY, 0f, arrowLenStart, arrowLenEnd, true);
            }, ZIndex.Quotes);
        }
        /// <summary>
        /// Overall depth quote under the front view, from the drip tray's left overhang to the
        /// frame's right edge plus twice the overhang, with tails reaching up to the frame or tray.
        /// </summary>
        private void DrawQuoteSDepth(He2DRenderInputs inputs, QuoteContext ctx)
        {
            Enqueue(() =>
            {
                // The overhang comes from the drip tray map; it is 0 without a tray and 10 for the
                // standard one.
                float startX = Layout.GetFrontFrameX(inputs) - ctx.dripTrayOffsetX;
                float endX = Layout.GetFrontFrameX(inputs) + ctx.frameDepth + ctx.dripTrayOffsetX * 2;
                float arrowY = QuoteLayout.QuoteSDepthY;

                // The single upward probe starts at (startX + endX) / 4 and serves both tails.
                float startOffset = (startX + endX) / 4f;
                float arrowLen = RaycastLength(startOffset, arrowY, 180f, new[] { ctx.frameHitColor, ctx.dripTrayHitColor }) - 5f;

                // When the span is under 280, the label is right-aligned on a line extended 240
                // past the end.
                bool tightSpace = endX - startX < 280;

                DrawQuote(
                    $"S {Math.Round(inputs.OverallDepth, 1)}", startX, arrowY, endX, arrowY, -180f, arrowLen, arrowLen, true,
                    tightSpace ? SKTextAlign.Right : SKTextAlign.Center,
                    rightWing: tightSpace ? 240f : 0f
                );
            }, ZIndex.Quotes);
        }

        /// <summary>
        /// Front distance from the frame's left edge to the first header centre, or to the frame
        /// middle when there is no X quote, at the row used by the X quotes.
        /// </summary>
        private void DrawQuoteX1(He2DRenderInputs inputs, QuoteContext ctx)
        {
            if (!ctx.hasX1) return;

            float xFrame = Layout.GetFrontFrameX(inputs);

            Enqueue(() =>
            {
                float startX = xFrame;
                // The first header centre is one wing margin plus half a header width inside the
                // frame.
                float endX = ctx.hasX ? (xFrame + ARROW_WINGS_LEN + FRONT_HEADER.Width / 2f) : (xFrame + ctx.frameDepth / 2f);
                float arrowY = QuoteLayout.RowMainY - ctx.offsetYForHorizHeaders2 - ctx.topQuotesOffsetY;
                float len = RaycastLength((startX + endX) / 2, arrowY, 0f, new[] { ctx.frameHitColor }) - 5f;

                // Left-aligned on a line extended 200 before its start, so the label sits outside
                // the frame.
                DrawQuote($"X₁{Math.Round(ctx.x1, 1)}", startX, arrowY, endX, arrowY, 0f, len, len, true, SKTextAlign.Left, leftWing: 200f);
            }, ZIndex.Quotes);
        }

        /// <summary>
        /// Front distance between the first and last header centres. The last centre is found from
        /// the frame's right edge, less the drop eliminator when there is one.
        /// </summary>
        private void DrawQuoteX(He2DRenderInputs inputs, QuoteContext ctx)
        {
            if (!ctx.hasX) return;

            float halfFrontHeader = FRONT_HEADER.Width / 2f;
            float xFrame = Layout.GetFrontFrameX(inputs);

            Enqueue(() =>
            {
                // With a drop eliminator, its width plus 20 comes off the right end.
                float paddSxDistrib = inputs.DropEliminatorType != DropEliminatorType.None ? FRONT_DROP_ELIMINATOR.Width + ARROW_WINGS_LEN : 0;
                float startX = xFrame + ARROW_WINGS_LEN + halfFrontHeader;
                // For example, a 240-wide frame, a 60-wide header and no eliminator give a span
                // from 50 to 190 relative to the frame.
                float endX = xFrame + ctx.frameDepth - paddSxDistrib - (ARROW_WINGS_LEN + halfFrontHeader);
                float arrowY = QuoteLayout.RowMainY - ctx.offsetYForHorizHeaders2 - ctx.topQuotesOffsetY;
                float len = RaycastLength((startX + endX) / 2, arrowY, 0f, new[] { ctx.frameHitColor }) - 5f;

                // Centred, with 50 of line extension on both sides.
                DrawQuote($"X {Math.Round(ctx.x, 1)}", startX, arrowY, endX, arrowY, 0f, len, len, true, SKTextAlign.Center, 50, 50);
            }, ZIndex.Quotes);
        }

        /// <summary>
        /// Front distance from the last header centre, or from the middle of the frame less the
        /// eliminator when there is no X, to the frame's right edge.
        /// </summary>
        private void DrawQuoteX2(He2DRenderInputs inputs, QuoteContext ctx)
        {
            if (!ctx.hasX2) return;

            float halfFrontHeader = FRONT_HEADER.Width / 2f;
            float xFrame = Layout.GetFrontFrameX(inputs);

            Enqueue(() =>
            {
                float paddSxDistrib = inputs.DropEliminatorType != DropEliminatorType.None ? FRONT_DROP_ELIMINATOR.Width + ARROW_WINGS_LEN : 0;
                // Starts where X ends, so X1, X and X2 chain across the frame.
                float startX = ctx.hasX ? (xFrame + ctx.frameDepth - paddSxDistrib - (ARROW_WINGS_LEN + halfFrontHeader)) : (xFrame + (ctx.frameDepth - paddSxDistrib) / 2f);
                float endX = xFrame + ctx.frameDepth;
                float arrowY = QuoteLayout.RowMainY - ctx.offsetYForHorizHeaders2 - ctx.topQuotesOffsetY;
                float len = RaycastLength((startX + endX) / 2, arrowY, 0f, new[] { ctx.frameHitColor }) - 5f;

                DrawQuote($"X₂{Math.Round(ctx.x2, 1)}", startX, arrowY, endX, arrowY, 0f, len, len, true, SKTextAlign.Right, rightWing: 200f);
            }, ZIndex.Quotes);
        }

        /// <summary>
        /// First of the vertical Y chain right of the front view: from the front top at 250 down to
        /// 375.
        /// </summary>
        private void DrawQuoteY1(He2DRenderInputs inputs, QuoteContext ctx)
        {
            if (!ctx.hasY1) return;

            Enqueue(() =>
            {
                // All three Y quotes share this x, 250 right of the frame.
                float offsetX = ctx.yAxisX;
                float startY = Layout.FrontOriginY;
                float endY = QuoteLayout.Y1EndY;
                // DEG_90 sends the ray left toward the frame, and DrawQuote at DEG_N90 draws the
                // tails left as well.
                float arrowLen = RaycastLength(offsetX, (startY + endY) / 2, DEG_90, new[] { ctx.frameHitColor }) - 5f;

                // Left-aligned on a line extended 200 before its top.
                DrawQuote($"Y₁{Math.Round(ctx.y1, 1)}", offsetX, startY, offsetX, endY, DEG_N90, arrowLen, arrowLen, true, SKTextAlign.Left, leftWing: 200f);
            }, ZIndex.Quotes);
        }

        /// <summary>
        /// Middle of the Y chain: from Y1's end (or the front top) to Y2's start (or the frame
        /// bottom).
        /// </summary>
        private void DrawQuoteY(He2DRenderInputs inputs, QuoteContext ctx)
        {
            if (!ctx.hasYs) return;

            Enqueue(() =>
            {
                float offsetX = ctx.yAxisX;
                // Starts at 375 when Y1 exists, otherwise at 250.
                float startY = ctx.hasY1 ? QuoteLayout.Y1EndY : Layout.FrontOriginY;
                // With Y2 the quote ends 40 above the stacked headers' bottom; otherwise at the
                // external frame image's bottom.
                float endY = ctx.hasY2 ? (Layout.HeadersStartY + (inputs.StackedSectionsCount * ctx.headersHeight) - Layout.ConnectionEndYOffset) : (Layout.FrontOriginY + FRONT_FRAME_EXT_PLATES.Height);
                float arrowLen = RaycastLength(offsetX, (startY + endY) / 2, DEG_90, new[] { ctx.frameHitColor }) - 5f;

                DrawQuote($"Y {Math.Round(ctx.y, 1)}", offsetX, startY, offsetX, endY, DEG_N90, arrowLen, arrowLen, true, SKTextAlign.Center);
            }, ZIndex.Quotes);
        }

        /// <summary>
        /// Last of the Y chain: from 40 above the stacked headers' bottom to the frame bottom.
        /// </summary>
        private void DrawQuoteY2(He2DRenderInputs inputs, QuoteContext ctx)
        {
            if (!ctx.hasY2) return;

            Enqueue(() =>
            {
                float offsetX = ctx.yAxisX;
                // For example, 2 sections of height 410 start it at 335 + 820 - 40 = 1115.
                float startY = Layout.HeadersStartY + (inputs.StackedSectionsCount * ctx.headersHeight - Layout.ConnectionEndYOffset);
                float endY = Layout.FrontOriginY + FRONT_FRAME_EXT_PLATES.Height;
                float arrowLen = RaycastLength(offsetX, (startY + endY) / 2, DEG_90, new[] { ctx.frameHitColor }) - 5f;

                DrawQuote($"Y₂{Math.Round(ctx.y2, 1)}", offsetX, startY, offsetX, endY, DEG_N90, arrowLen, arrowLen, true, SKTextAlign.Right, rightWing: 200f);
            }, ZIndex.Quotes);
        }

        /// <summary>
        /// Small OD quote at the drip tray's bottom left, only when there is a drip tray.
        /// </summary>
        private void DrawQuoteDripTrayVentOD(He2DRenderInputs inputs, QuoteContext ctx)
        {
            if (!ctx.hasDripTray) return;

            Enqueue(() =>
            {
                float offsetX_leftSide = QuoteLayout.DripTrayVentODQuoteX;
                // SIDE_DRIP_TRAYS_MAP's indexer throws for a type with no side image. Render's
                // catch would then stop the remaining quotes.
                float offsetY_dripTrayInly = Layout.DripTrayY + SIDE_DRIP_TRAYS_MAP[inputs.DripTrayType].Height;
                float dripTrayEndY = offsetY_dripTrayInly - QuoteLayout.DripTrayVentODDeltaY;
                // DEG_N90 sends the ray right into the tray colour, and DEG_90 draws the tails to
                // the right.
                float len = RaycastLength(offsetX_leftSide, (offsetY_dripTrayInly + dripTrayEndY) / 2, DEG_N90, new[] { ctx.dripTrayHitColor }) - 5f;

                // The label text is the fixed value 1 with an inch mark.
                DrawQuote("ø" + 1 + "\"", offsetX_leftSide, offsetY_dripTrayInly, offsetX_leftSide, dripTrayEndY, DEG_90, len, len, true, SKTextAlign.Left, leftWing: 200f);
            }, ZIndex.Quotes);
        }

        /// <summary>
        /// Small OD quote left of the distributors, only when a distributor OD is given.
        /// </summary>
        private void DrawQuoteDistributorOD(He2DRenderInputs inputs, QuoteContext ctx)
        {
            if (ctx.distOd <= 0) return;

            Enqueue(() =>
            {
                float offsetX = QuoteLayout.DistributorODQuoteX;
                // Centred on half the stacked sections' height, moved down by revDistOffsetY for
                // the outdoor condenser cases.
                float offsetY = Layout.HeadersStartY + ctx.stackedSectionsHeight / 2 + ctx.revDistOffsetY;
                float offsetY_end = offsetY - QuoteLayout.DistributorODDeltaY;
                // Math.Min caps the length at 190, which also replaces an infinite miss, before
                // the 5 is taken off.
                float len = Math.Min(190, RaycastLength(offsetX, offsetY, DEG_N90, new[] { ctx.distributorsHitColor, ctx.coverPlates1HitColor, ctx.coverPlates2HitColor, ctx.coverBoxesHitColor })) - 5f;

                DrawQuote("ø" + Math.Round(ctx.distOd) + "mm", offsetX, offsetY, offsetX, offsetY_end, DEG_90, len, len, true, SKTextAlign.Left, leftWing: 200f);
            }, ZIndex.Quotes);
        }

        /// <summary>
        /// OD label across the top of the vertical-up pipe. It is skipped when connections are not
        /// vertical-up, the OD is not positive, or the larger pipe's end is custom.
        /// </summary>
        private void DrawQuoteVerticalUpOD(He2DRenderInputs inputs, QuoteContext ctx)
        {
            if (!ctx.isVerticalUpConnections || ctx.verticalUpOd <= 0 || ctx.verticalUpODConnectionEndIsCustom) return;
            Enqueue(() =>
            {
                // The rotated end is only used for its height here; Rotate returns the cached
                // bitmap enqueued by the connections.
                var verticalUpConnEnd = inputs.ConnectionEndType == ConnectionEndType.__ ? null : Rotate(SIDE_CONN_ENDS_MAP[inputs.ConnectionEndType], DEG_90);
                float quoteX = ctx.verticalUpODOnLeft ? (LEFT_HEADERS_X + SIDE_HEADER.Width - VERTICAL_PIPE_SIDE.Width) : RIGHT_HEADERS_X;
                float quoteEndX = quoteX + VERTICAL_PIPE_SIDE.Width;
                // Sits 35 above the connection end's top, or above the pipe top when no end is
                // drawn.
                float quoteY = (verticalUpConnEnd == null ? Layout.FrontOriginY : Layout.FrontOriginY - verticalUpConnEnd.Height) - QuoteLayout.VerticalUpODQuoteClearanceY;
                float rawLen = RaycastLength((quoteX + quoteEndX) / 2, quoteY, 0f, new[] { ctx.connectionEndsHitColor, ctx.headersHitColor });
                // An infinite or NaN length falls back to 70; otherwise the length is at least 50.
                float len = float.IsInfinity(rawLen) || float.IsNaN(rawLen) ? QuoteLayout.MediumArrowLen : Math.Max(50f, rawLen - 5f);

                DrawQuote("ø" + ctx.verticalUpOdStr, quoteX, quoteY, quoteEndX, quoteY, 0f, len, len, true, SKTextAlign.Left, 150f);
            }, ZIndex.Quotes);
        }

        /// <summary>
        /// Vertical OD quote beside the inlet header, one label tall, at the anchor QuoteContext
        /// chose. It is skipped for vertical-up connections, a non-positive OD, or a custom inlet
        /// end.
        /// </summary>
        private void DrawQuoteInletOD(He2DRenderInputs inputs, QuoteContext ctx)
        {
            if (ctx.isVerticalUpConnections || ctx.inOd <= 0 || inputs.InletConnectionEndIsCustom) return;

            Enqueue(() =>
            {
                float inletStartX = ctx.inletHeaderStart.X;
                float inletStartY = ctx.inletHeaderStart.Y + LABEL_FONT_SIZE;
                // A back inlet is on the right side, so its tails go left (DEG_N90); otherwise
                // they go right (DEG_90) toward the headers.
                float rotDegInlet = ctx.isInletBack ? DEG_N90 : DEG_90;
                float endInletY = ctx.inletHeaderStart.Y;
                float inletStartOffset = (inletStartY + endInletY) / 2;
                float inletRotation = -rotDegInlet;

                // The ray uses the negated angle because Raycast turns the opposite way from
                // DrawQuote for the same sign.
                float startInlet = RaycastLength(inletStartX, inletStartOffset, inletRotation, new[] { ctx.connectionEndsHitColor, ctx.headersHitColor }) - 5f;
                // Anything over 500, an infinite miss included, becomes 271.
                if (startInlet > 500f)
                    startInlet = 271f;

                // Wings of 100 extend the label path, but hideWings draws the line only between
                // its two ends. The label sits on top only for front inlets.
                DrawQuote("ø" + ctx.inOdStr, inletStartX, inletStartY, inletStartX, endInletY, rotDegInlet, startInlet, startInlet, !ctx.isInletBack, SKTextAlign.Center, 100, 100, true);
            }, ZIndex.Quotes);
        }

        /// <summary>
        /// Outlet twin of DrawQuoteInletOD, using the outlet anchor, the outlet OD text and
        /// isOutletBack.
        /// </summary>
        private void DrawQuoteOutletOD(He2DRenderInputs inputs, QuoteContext ctx)
        {
            if (ctx.isVerticalUpConnections || ctx.outOd <= 0 || inputs.OutletConnectionEndIsCustom) return;

            Enqueue(() =>
            {
                float outletStartX = ctx.outletHeaderStart.X;
                float outletStartY = ctx.outletHeaderStart.Y + LABEL_FONT_SIZE;
                float rotDegOutlet = ctx.isOutletBack ? DEG_N90 : DEG_90;
                float endOutletY = ctx.outletHeaderStart.Y;
                float outletStartOffset = (outletStartY + endOutletY) / 2;
                float outletRotation = -rotDegOutlet;

                float startOutlet = RaycastLength(outletStartX, outletStartOffset, outletRotation, new[] { ctx.connectionEndsHitColor, ctx.headersHitColor }) - 5f;
                if (startOutlet > 500f)
                    startOutlet = 271f;

                DrawQuote("ø" + ctx.outOdStr, outletStartX, outletStartY, outletStartX, endOutletY, rotDegOutlet, startOutlet, startOutlet, !ctx.isOutletBack, SKTextAlign.Center, 100, 100, true);
            }, ZIndex.Quotes);
        }

        #endregion

        #endregion

        #region Main helpers

        /// <summary>
        /// Distance from the start to the first matching pixel, in source units, or positive
        /// infinity when nothing matches. Callers subtract 5 and check for infinity where they need
        /// a fallback.
        /// </summary>
        private float RaycastLength(float startX, float startY, float angle, SKColor[] acceptColors)
        {
            // A ray that starts on a matching pixel returns 0, so the caller's length becomes -5.
            if (!Raycast(startX, startY, angle, acceptColors, out SKPoint hitPoint))
                return float.PositiveInfinity;

            float dx = hitPoint.X - startX;
            float dy = hitPoint.Y - startY;
            return (float)Math.Sqrt(dx * dx + dy * dy);
        }

        /// <summary>
        /// Walks the painted pixels from a source-space point in one direction until a pixel's RGB
        /// exactly equals one of the accepted colours composed over white. Because of the exact
        /// match, only pixels where the tinted bitmap was opaque white, unblended with other parts,
        /// are found.
        /// </summary>
        private bool Raycast(float startX, float startY, float angle, SKColor[] acceptColors, out SKPoint hitPoint)
        {
            hitPoint = default;

            // Reads the surface memory directly, so it only sees what Render painted and flushed
            // before the quotes ran.
            using (SKPixmap pixmap = surface.PeekPixels())
            {
                // Any other pixel layout makes every ray report no hit, and the quotes fall back
                // to their default lengths.
                if (pixmap.ColorType != SKColorType.Bgra8888 || pixmap.BytesPerPixel != 4)
                    return false;

                int width = pixmap.Width;
                int height = pixmap.Height;

                // Coordinate metriche relative al frame renderizzato (source space),
                // mappate nel pixel space tramite scale
                float srcX = (startX + GLOBAL_OFFSET_X) * scaleX;
                // Converts to pixel space with the same offset the draw methods add; at scale 0.5,
                // source (100, 100) becomes pixel (50, 75).
                float srcY = (startY + GLOBAL_OFFSET_Y) * scaleY;

                int x = (int)Math.Floor(srcX);
                int y = (int)Math.Floor(srcY);

                // The uint cast turns negative values into huge ones, so one compare rejects both
                // sides of the image.
                if ((uint)x >= (uint)width || (uint)y >= (uint)height)
                    return false;

                float rad = angle * (float)Math.PI / 180f;
                // Direction (-sin, cos): 0 goes down, 90 goes left, -90 goes right and 180 goes
                // up. DrawQuote uses (sin, cos), so left and right are mirrored between the two.
                float dirX = (float)-Math.Sin(rad);
                float dirY = (float)Math.Cos(rad);

                // Only a zero-length direction stops here; a 90 or 180 angle never does.
                if (Math.Abs(dirX) < 1e-8f && Math.Abs(dirY) < 1e-8f)
                    return false;

                // Converts one source unit of travel into pixels on each axis.
                float stepX = dirX * scaleX;
                float stepY = dirY * scaleY;

                if (Math.Abs(stepX) < 1e-8f && Math.Abs(stepY) < 1e-8f)
                    return false;

                // At 180 degrees the float sine is a tiny nonzero number, so signX is not 0 and
                // the ray goes through the general stepping loop. Its huge X step interval keeps
                // it moving along Y.
                int signX = stepX > 0 ? 1 : stepX < 0 ? -1 : 0;
                int signY = stepY > 0 ? 1 : stepY < 0 ? -1 : 0;

                // Accepted colours are composed over the white background once per ray. Empty
                // colours are skipped, and opaque ones pass through unchanged.
                SKColor[] composed = new SKColor[acceptColors.Length];
                int composedCount = 0;
                foreach (SKColor accept in acceptColors)
                {
                    if (accept.Alpha == 0) continue;
                    composed[composedCount++] = ComposeOver(accept, BG_COLOR);
                }

                // The surface is cleared to opaque white, so every pixel stays opaque and its
                // premultiplied bytes equal plain RGB.
                ReadOnlySpan<byte> pixelData = pixmap.GetPixelSpan();
                int rowBytes = pixmap.RowBytes;
                // Byte offset of the start pixel; rows can be padded, so RowBytes is used instead
                // of width * 4.
                int idx = y * rowBytes + x * 4;

                // Caso axis-aligned: avanza di un asse per volta
                if (signX == 0)
                {
                    // Vertical ray: moves one row at a time until a match or the image edge.
                    int yStep = signY * rowBytes;
                    // The start pixel itself is tested first.
                    while ((uint)y < (uint)height)
                    {
                        byte b = pixelData[idx];
                        byte g = pixelData[idx + 1];
                        byte r = pixelData[idx + 2];
                        for (int i = 0; i < composedCount; i++)
                        {
                            var c = composed[i];
                            if (r == c.Red && g == c.Green && b == c.Blue)
                            {
                                hitPoint = new SKPoint(x / scaleX - GLOBAL_OFFSET_X, y / scaleY - GLOBAL_OFFSET_Y);
                                return true;
                            }
                        }
                        // The bounds check comes before moving the index, so it never points
                        // outside the buffer.
                        y += signY;
                        if ((uint)y >= (uint)height) break;
                        idx += yStep;
                    }
                    return false;
                }

                if (signY == 0)
                {
                    // Horizontal ray: moves 4 bytes per pixel along the row.
                    int xStep = signX * 4;
                    while ((uint)x < (uint)width)
                    {
                        byte b = pixelData[idx];
                        byte g = pixelData[idx + 1];
                        byte r = pixelData[idx + 2];
                        for (int i = 0; i < composedCount; i++)
                        {
                            var c = composed[i];
                            if (r == c.Red && g == c.Green && b == c.Blue)
                            {
                                hitPoint = new SKPoint(x / scaleX - GLOBAL_OFFSET_X, y / scaleY - GLOBAL_OFFSET_Y);
                                return true;
                            }
                        }
                        x += signX;
                        if ((uint)x >= (uint)width) break;
                        idx += xStep;
                    }
                    return false;
                }

                // Digital Differential Analyzer
                float tDeltaX = 1f / stepX;
                // Grid traversal: tDelta is how far along the ray one whole pixel step is on each
                // axis.
                float tDeltaY = 1f / stepY;
                float tDeltaXAbs = Math.Abs(tDeltaX);
                float tDeltaYAbs = Math.Abs(tDeltaY);

                // Distance to the first pixel boundary in the ray's direction on each axis.
                float nextBoundaryX = signX > 0 ? x + 1 : x;
                float nextBoundaryY = signY > 0 ? y + 1 : y;

                // Boundary distances expressed in ray units. A start exactly on a boundary can
                // give a negative value, which the clamps below reset to 0.
                float tMaxX = (nextBoundaryX - srcX) * tDeltaX;
                float tMaxY = (nextBoundaryY - srcY) * tDeltaY;
                if (tMaxX < 0f) tMaxX = 0f;
                if (tMaxY < 0f) tMaxY = 0f;

                int xStepBytes = signX * 4;
                int yStepBytes = signY * rowBytes;

                // Each pass tests the current pixel, then steps into the neighbour whose boundary
                // the ray crosses first.
                while ((uint)x < (uint)width && (uint)y < (uint)height)
                {
                    // BGRA8888: byte[0]=Blue, byte[1]=Green, byte[2]=Red, byte[3]=Alpha
                    byte b = pixelData[idx];
                    byte g = pixelData[idx + 1];
                    byte r = pixelData[idx + 2];

                    for (int i = 0; i < composedCount; i++)
                    {
                        var c = composed[i];
                        if (r == c.Red && g == c.Green && b == c.Blue)
                        {
                            hitPoint = new SKPoint(x / scaleX - GLOBAL_OFFSET_X, y / scaleY - GLOBAL_OFFSET_Y);
                            return true;
                        }
                    }

                    // Ties step along Y.
                    if (tMaxX < tMaxY)
                    {
                        x += signX;
                        tMaxX += tDeltaXAbs;
                        if ((uint)x >= (uint)width) break;
                        idx += xStepBytes;
                    }
                    else
                    {
                        y += signY;
                        tMaxY += tDeltaYAbs;
                        if ((uint)y >= (uint)height) break;
                        idx += yStepBytes;
                    }
                }
            }

            return false;
        }

        // Alpha composition su background opaco in integer arithmetic.
        private static SKColor ComposeOver(SKColor src, SKColor bg)
        {
            // Blends an opaque-result colour over a background with integer maths. Alpha 255
            // returns the source unchanged and alpha 0 returns the background. For example, Peru
            // red 205 at alpha 128 over white gives (205*128 + 255*127 + 127)/255 = 230.
            int a = src.Alpha;
            int b = 255 - a;
            // +127 per arrotondamento intero
            int r = (src.Red * a + bg.Red * b + 127) / 255;
            // Each channel is weighted by a over 255 and the background by 255 - a; adding 127
            // rounds to nearest instead of truncating.
            int g = (src.Green * a + bg.Green * b + 127) / 255;
            int bl = (src.Blue * a + bg.Blue * b + 127) / 255;
            return new SKColor((byte)r, (byte)g, (byte)bl, 255);
        }

        /// <summary>
        /// Larghezza totale del frame frontale, inclusi margini e DropEliminator se presente.
        /// </summary>
        private static float GetFrontFrameWidth(WpHeadersOrientation headersOrientation, DropEliminatorType dropElimType, int interlacedSectionsCount)
        {
            // Horizontal connections use the straight pipe's width as the column; all other
            // orientations use the front header's width.
            float frontHeaderWidth = headersOrientation == WpHeadersOrientation.Horizontal
                ? FRONT_HEADER_STRAIGHT_2.Width
                : FRONT_HEADER.Width;
            float sectionSpan = ARROW_WINGS_LEN + frontHeaderWidth + ARROW_WINGS_LEN;
            // SameFacing has inlet and outlet header sets side by side, so each interlaced section
            // counts twice.
            int interlacedFactor = headersOrientation == WpHeadersOrientation.SameFacing
                ? interlacedSectionsCount * 2
                : interlacedSectionsCount;
            // Each column spans its width plus a 20 margin on each side. For example, a 60-wide
            // header gives 100 per column, and SameFacing with 1 interlaced section gives 200.
            float totalContent = sectionSpan * interlacedFactor;
            // A drop eliminator adds its width plus one more 20 margin.
            float dropElimWidth = dropElimType != DropEliminatorType.None
                ? FRONT_DROP_ELIMINATOR.Width + ARROW_WINGS_LEN
                : 0f;
            // Adds the frame's own 20 margin at both ends, so the example above gives 20 + 200 +
            // 20 = 240.
            return ARROW_WINGS_LEN + totalContent + ARROW_WINGS_LEN + dropElimWidth;
        }

        /// <summary>
        /// Disegna un'immagine composta da 5 parti orizzontali affiancate.
        /// Le due parti stretchSx e stretchDx vengono allungate in base a totalWidth,
        /// mentre bordi e centro mantengono la larghezza originale.
        /// </summary>
        private void Draw5HPartsBitmap(SKBitmap borderSx, SKBitmap stretchSx, SKBitmap center,
                                      SKBitmap stretchDx, SKBitmap borderDx,
                                      float x, float y, float totalWidth,
                                      SKColor multiplyColor = default, bool invertX = false, bool invertY = false)
        {
            // Only the two stretch slices change size; border and centre slices keep their widths.
            float outerWidth = borderSx.Width + center.Width + borderDx.Width;
            // Any width left over is shared equally by the two stretch slices. For example,
            // borders of 30, a centre of 40 and a total of 500 leave 200 for each stretch slice.
            float stretchPerSide = Math.Max(0, totalWidth - outerWidth) / 2f;

            // Slices are drawn left to right, each starting where the previous one ended.
            float currentX = x;
            DrawBitmap(borderSx, currentX, y, multiplyColor: multiplyColor, invertX: invertX, invertY: invertY); currentX += borderSx.Width;
            DrawBitmap(stretchSx, currentX, y, multiplyColor: multiplyColor, width: stretchPerSide, invertX: invertX, invertY: invertY); currentX += stretchPerSide;
            DrawBitmap(center, currentX, y, multiplyColor: multiplyColor, invertX: invertX, invertY: invertY); currentX += center.Width;
            DrawBitmap(stretchDx, currentX, y, multiplyColor: multiplyColor, width: stretchPerSide, invertX: invertX, invertY: invertY); currentX += stretchPerSide;
            DrawBitmap(borderDx, currentX, y, multiplyColor: multiplyColor, invertX: invertX, invertY: invertY);
        }

        private void DrawNinePatchBitmap(SKBitmap image, float x, float y, float width, float height,
                                         SKRectI center, SKColor multiplyColor = default, bool invertX = false, bool invertY = false)
        {
            // Offset applied here, so callers pass plain layout coordinates.
            x += GLOBAL_OFFSET_X;
            y += GLOBAL_OFFSET_Y;

            using (SKPaint paint = new SKPaint())
            {
                paint.IsAntialias = true;
                paint.FilterQuality = SKFilterQuality.High;

                // A default colour means no tint. Otherwise the matrix multiplies each channel by
                // the tint's channel over 255, so a white pixel becomes the tint and a mid-grey
                // pixel (128) tinted Peru becomes about (103, 67, 32).
                if (multiplyColor != default)
                {
                    // Moltiplica i canali r,g,b,a per il colore indicato
                    float[] matrix = new float[]
                    {
                        multiplyColor.Red / 255f, 0, 0, 0, 0,
                        0, multiplyColor.Green / 255f, 0, 0, 0,
                        0, 0, multiplyColor.Blue / 255f, 0, 0,
                        0, 0, 0, multiplyColor.Alpha / 255f, 0
                    };
                    paint.ColorFilter = SKColorFilter.CreateColorMatrix(matrix);
                }

                // Flips use the cached bitmaps, so repeated draws do not build them again.
                if (invertX)
                {
                    image = FlipHorizontal(image);
                }

                if (invertY)
                {
                    image = FlipVertical(image);
                }

                // The insets are turned into a centre rectangle in image pixels. A right inset of
                // 24 on a 100-wide image ends the stretchable centre at 76.
                canvas.DrawBitmapNinePatch(
                    image,
                    new SKRectI(center.Left, center.Top,
                                image.Width - center.Right, image.Height - center.Bottom),
                    new SKRect(x, y, x + width, y + height),
                    paint
                );
            }
        }

        private void DrawBitmap(SKBitmap image, float x, float y, SKColor multiplyColor = default,
                                float width = 0, float height = 0, bool invertX = false, bool invertY = false, bool highQuality = false)
        {
            // Offset applied here, so callers pass plain layout coordinates.
            x += GLOBAL_OFFSET_X;
            y += GLOBAL_OFFSET_Y;

            // A width or height of 0 means the bitmap's own size, so a zero size cannot be drawn
            // through this method.
            float cachedWidth = width == 0 ? image.Width : width;
            float cachedHeight = height == 0 ? image.Height : height;

            using (SKPaint paint = new SKPaint())
            {
                // Without highQuality the bitmap is sampled unfiltered and without antialiasing,
                // so tinted pixels keep their exact colours.
                paint.IsAntialias = highQuality;
                paint.FilterQuality = highQuality ? SKFilterQuality.High : SKFilterQuality.None;
                if (multiplyColor != default)
                {
                    // Moltiplica i canali r,g,b,a per il colore indicato
                    float[] matrix = new float[]
                    {
                        multiplyColor.Red / 255f, 0, 0, 0, 0,
                        0, multiplyColor.Green / 255f, 0, 0, 0,
                        0, 0, multiplyColor.Blue / 255f, 0, 0,
                        0, 0, 0, multiplyColor.Alpha / 255f, 0
                    };
                    paint.ColorFilter = SKColorFilter.CreateColorMatrix(matrix);
                }

                if (invertX)
                {
                    image = FlipHorizontal(image);
                }

                if (invertY)
                {
                    image = FlipVertical(image);
                }

                // The bitmap is scaled into the target rectangle, which stretches it when a width
                // or height is given.
                canvas.DrawBitmap(image, new SKRect(x, y, x + cachedWidth, y + cachedHeight), paint);
            }
        }

        /// <summary>
        /// Draws one dimension quote: a line between two points, an extension line from each end
        /// out along arrowsAngle with an arrowhead at its tip, and the label laid along the line.
        /// Angle 0 sends the extensions down, 90 right, -90 left and 180 up.
        /// </summary>
        private void DrawQuote(string quoteLabel, float startX, float startY, float endX, float endY,
                               float arrowsAngle = 0f, float startArrowLength = 50f, float endArrowLength = 50f,
                               bool labelOnTop = true, SKTextAlign align = SKTextAlign.Center,
                               float leftWing = 0f, float rightWing = 0f, bool hideWings = false)
        {
            // Applica offset assoluto come per DrawBitmap e accorcia le frecce di 10px per evitare sovrapposizioni con componenti
            startX += GLOBAL_OFFSET_X;
            // Offset applied as in the bitmap draws, and 10 taken off each extension so the
            // arrowhead stops short of the part.
            startY += GLOBAL_OFFSET_Y;
            endX += GLOBAL_OFFSET_X;
            endY += GLOBAL_OFFSET_Y;
            // A length under 10 becomes negative here, which turns that extension and its
            // arrowhead to the opposite side.
            startArrowLength -= Layout.QuoteArrowClearance;
            endArrowLength -= Layout.QuoteArrowClearance;

            // Converted once; the same angle orients both extensions.
            float rad = (float)(arrowsAngle * Math.PI / 180);

            float startOriginX = startX;
            float startOriginY = startY;
            // The extension line stops 2 short of the arrow tip, so the line does not poke through
            // the arrowhead.
            float startArrowAlignedX = (float)(startOriginX + Math.Sin(rad) * (startArrowLength - 2));
            float startArrowAlignedY = (float)(startOriginY + Math.Cos(rad) * (startArrowLength - 2));

            float endOriginX = endX;
            float endOriginY = endY;
            float endArrowAlignedX = (float)(endOriginX + Math.Sin(rad) * (endArrowLength - 2));
            float endArrowAlignedY = (float)(endOriginY + Math.Cos(rad) * (endArrowLength - 2));

            // Arrow tip: the full extension length from each end point.
            float startArrowX = (float)(startOriginX + Math.Sin(rad) * startArrowLength);
            float startArrowY = (float)(startOriginY + Math.Cos(rad) * startArrowLength);

            float endArrowX = (float)(endOriginX + Math.Sin(rad) * endArrowLength);
            float endArrowY = (float)(endOriginY + Math.Cos(rad) * endArrowLength);

            // Direction of each extension, used to aim the arrowhead wings.
            float tipAngle1 = (float)Math.Atan2(startArrowX - startOriginX, startArrowY - startOriginY);
            float tipAngle2 = (float)Math.Atan2(endArrowX - endOriginX, endArrowY - endOriginY);
            // Each wing is turned 30 degrees to either side of the extension direction.
            double recursiveAngle = 30.0 / 180 * Math.PI;
            float startArrowLeft = (float)(tipAngle1 + recursiveAngle);
            float startArrowRight = (float)(tipAngle1 - recursiveAngle);
            float endArrowLeft = (float)(tipAngle2 + recursiveAngle);
            float endArrowRight = (float)(tipAngle2 - recursiveAngle);

            // The wings run back 20 from the tip toward the quote line, forming a V that points at
            // the part. The shared wing origin is nudged 1 right and 2 along y in the sign of the
            // length.
            float xStart1 = startArrowX + 1;
            float yStart1 = startArrowY + 2 * Math.Sign(startArrowLength);
            float xStart2 = (float)(startArrowX - (Math.Sin(startArrowLeft) * ARROW_WINGS_LEN));
            float yStart2 = (float)(startArrowY - (Math.Cos(startArrowLeft) * ARROW_WINGS_LEN));
            float xStart3 = (float)(startArrowX - (Math.Sin(startArrowRight) * ARROW_WINGS_LEN));
            float yStart3 = (float)(startArrowY - (Math.Cos(startArrowRight) * ARROW_WINGS_LEN));

            float xEnd1 = endArrowX + 1;
            float yEnd1 = endArrowY + 2 * Math.Sign(endArrowLength);
            float xEnd2 = (float)(endArrowX - (Math.Sin(endArrowLeft) * ARROW_WINGS_LEN));
            float yEnd2 = (float)(endArrowY - (Math.Cos(endArrowLeft) * ARROW_WINGS_LEN));
            float xEnd3 = (float)(endArrowX - (Math.Sin(endArrowRight) * ARROW_WINGS_LEN));
            float yEnd3 = (float)(endArrowY - (Math.Cos(endArrowRight) * ARROW_WINGS_LEN));

            // Direction of the main line from start to end, also used to extend it and to lay out
            // the label.
            float dxLine = endX - startX;
            float dyLine = endY - startY;
            float lineLen = (float)Math.Sqrt(dxLine * dxLine + dyLine * dyLine);
            // Start and end at the same point draw nothing; the extension lines and arrowheads are
            // skipped too.
            if (lineLen < 0.0001f)
                return;

            // Unit direction, so the wing extensions below are measured in source units.
            float lineDirX = dxLine / lineLen;
            float lineDirY = dyLine / lineLen;

            // Estende il segmento principale oltre origine e target per far sporgere i baffi
            float extStartX = startX - lineDirX * leftWing;
            // The line is extended leftWing before its start and rightWing after its end. The
            // label is laid out on this extended path.
            float extStartY = startY - lineDirY * leftWing;
            float extEndX = endX + lineDirX * rightWing;
            float extEndY = endY + lineDirY * rightWing;

            // ---- Misure della label ----
            string solidTest = new string('█', quoteLabel.Length);
            // Measured with LABEL_PAINT, so the text size and typeface here are the ones the label
            // is drawn with.
            float labelWidth = LABEL_PAINT.MeasureText(quoteLabel);
            float glyphHeight = LABEL_PAINT.FontMetrics.Descent - LABEL_PAINT.FontMetrics.Ascent;

            // ---- Posizione della label sul path ----
            SKPoint pathStart = new SKPoint(extStartX, extStartY);
            // The label path starts at the extended start, so wings change where the label sits.
            SKPoint pathEnd = new SKPoint(extEndX, extEndY);
            float pathLen = SKPoint.Distance(pathStart, pathEnd);

            float textOffsetX = 0;
            // Label offset along the path. Left starts at 0, Center uses a quarter of the free
            // length and Right uses half. For example, an 840 path with a 300 label gives 135 for
            // Center and 270 for Right.
            switch (align)
            {
                case SKTextAlign.Left:
                    textOffsetX = 0;
                    break;
                case SKTextAlign.Center:
                    textOffsetX = (pathLen - labelWidth) / 4;
                    break;
                case SKTextAlign.Right:
                    textOffsetX = (pathLen - labelWidth) / 2;
                    break;
            }

            // ---- Estensione del path se la label non ci sta ----
            const float TEXT_GAP = Layout.QuoteArrowClearance - 2; // 8px: spazio minimo tra label e estremi
            // If the label would start less than 8 from the path start, the path is lengthened
            // backward. The text offset grows by the same amount, so the label keeps its place.
            float trimInner = Math.Max(0, TEXT_GAP - textOffsetX);
            // If the label plus 8 would run past the path end, the path is lengthened forward. For
            // example, a 120 path with a 300 left-aligned label is extended by 188, so glyphs past
            // the end still have a path under them.
            float trimOuter = Math.Max(0, textOffsetX + labelWidth + TEXT_GAP - pathLen);

            // Start and end of the lengthened path that only carries the text; it is never
            // stroked.
            float pathRevStartX = extStartX - lineDirX * trimInner;
            float pathRevStartY = extStartY - lineDirY * trimInner;
            float pathRevEndX = extEndX + lineDirX * trimOuter;
            float pathRevEndY = extEndY + lineDirY * trimOuter;

            // The path goes from start to end, so the text reads in that direction; vertical
            // quotes therefore draw their labels turned sideways.
            SKPath textlessQuote = new SKPath();
            textlessQuote.MoveTo(pathRevStartX, pathRevStartY);
            textlessQuote.LineTo(pathRevEndX, pathRevEndY);

            // Where the text begins along the lengthened path, trim included.
            float offsetXPath = textOffsetX + trimInner;
            // Vertical text offset. Positive values place the text under the path, in the path's
            // reading direction. For a glyph height of 90, a label on top sits 15 above the line
            // (-45 + 30), and otherwise 60 below it (90 - 30).
            SKPoint offsetPathText = new SKPoint(offsetXPath, labelOnTop ? -glyphHeight / 2 + Layout.QuoteLabelYOffset : glyphHeight - Layout.QuoteLabelYOffset);

            // ---- Linee e frecce della quota ----
            if (hideWings)
            {
                // With hideWings only the measured span is drawn, though the label still follows
                // the extended path.
                canvas.DrawLine(startX, startY, endX, endY, QUOTE_PAINT);
            }
            else
            {
                // Otherwise the line includes the wing extensions.
                canvas.DrawLine(extStartX, extStartY, extEndX, extEndY, QUOTE_PAINT);
            }

            // Extension lines from each end toward the part.
            canvas.DrawLine(startX, startY, startArrowAlignedX, startArrowAlignedY, QUOTE_PAINT);
            canvas.DrawLine(endX, endY, endArrowAlignedX, endArrowAlignedY, QUOTE_PAINT);

            // Two wing strokes per arrowhead.
            canvas.DrawLine(xStart1, yStart1, xStart2, yStart2, ARROW_PAINT);
            canvas.DrawLine(xStart1, yStart1, xStart3, yStart3, ARROW_PAINT);
            canvas.DrawLine(xEnd1, yEnd1, xEnd2, yEnd2, ARROW_PAINT);
            canvas.DrawLine(xEnd1, yEnd1, xEnd3, yEnd3, ARROW_PAINT);

            // A run of block characters as long as the label is drawn first with LABEL_BG_PAINT,
            // then the label itself with the same path and offset.
            canvas.DrawTextOnPath(solidTest, textlessQuote, offsetPathText, LABEL_BG_PAINT);
            canvas.DrawTextOnPath(quoteLabel, textlessQuote, offsetPathText, LABEL_PAINT);
        }

        #endregion

        /// <summary>
        /// Only records the call. Nothing is drawn until Render sorts the list and runs it, so
        /// values read inside the closure are read at that later time.
        /// </summary>
        private void Enqueue(Action drawCall, int zIndex = 0)
        {
            drawCalls.Add((zIndex, drawCall));
        }

        /// <summary>
        /// Mirrors a bitmap left to right, once per source bitmap; later calls return the same
        /// cached object.
        /// </summary>
        private static SKBitmap FlipHorizontal(SKBitmap bmp)
        {
            lock (BITMAP_TRANSFORM_CACHE_LOCK)
            {
                // The cache key is the source reference, so a flipped result passed in again gets
                // flipped and cached again under its own key.
                if (FLIP_HORIZONTAL_CACHE.TryGetValue(bmp, out SKBitmap cachedFlip))
                    return cachedFlip;

                // Same size and pixel format as the source; drawing through x → width - x mirrors
                // it.
                SKBitmap flipped = new SKBitmap(bmp.Width, bmp.Height, bmp.Info.ColorType, bmp.Info.AlphaType);
                using (SKCanvas c = new SKCanvas(flipped))
                {
                    // Translating by the width and then scaling x by -1 maps source column 0 to
                    // the right edge.
                    c.Translate(bmp.Width, 0);
                    c.Scale(-1, 1);
                    c.DrawBitmap(bmp, 0, 0);
                }

                FLIP_HORIZONTAL_CACHE[bmp] = flipped;
                return flipped;
            }
        }

        /// <summary>
        /// Mirrors a bitmap top to bottom with the same caching rules as FlipHorizontal.
        /// </summary>
        private static SKBitmap FlipVertical(SKBitmap bmp)
        {
            lock (BITMAP_TRANSFORM_CACHE_LOCK)
            {
                if (FLIP_VERTICAL_CACHE.TryGetValue(bmp, out SKBitmap cachedFlip))
                    return cachedFlip;

                SKBitmap flipped = new SKBitmap(bmp.Width, bmp.Height, bmp.Info.ColorType, bmp.Info.AlphaType);
                using (SKCanvas c = new SKCanvas(flipped))
                {
                    c.Translate(0, bmp.Height);
                    c.Scale(1, -1);
                    c.DrawBitmap(bmp, 0, 0);
                }

                FLIP_VERTICAL_CACHE[bmp] = flipped;
                return flipped;
            }
        }

        /// <summary>
        /// Rotates a bitmap about its centre into a new bitmap sized to the rotated bounds, cached
        /// by bitmap and angle.
        /// </summary>
        private static SKBitmap Rotate(SKBitmap bmp, float angleDegrees)
        {
            // The angle is part of the key, so 90 and -90 are stored separately.
            var key = (bmp, angleDegrees);
            lock (BITMAP_TRANSFORM_CACHE_LOCK)
            {
                if (ROTATE_BITMAP_CACHE.TryGetValue(key, out SKBitmap cachedRotate))
                    return cachedRotate;

                float rad = (float)(Math.PI * angleDegrees / 180.0);
                // These hold the absolute sine and cosine, which are enough to size the bounding
                // box.
                float cos = (float)Math.Abs(Math.Sin(rad));
                float sin = (float)Math.Abs(Math.Cos(rad));

                int w = bmp.Width;
                int h = bmp.Height;
                // Bounds of the rotated image, truncated to whole pixels. A 40 x 120 bitmap turned
                // 90 degrees becomes 120 x 40, and at 45 degrees both sides become about (40 +
                // 120) * 0.707, i.e. 113.
                int newW = (int)(sin * w + cos * h);
                int newH = (int)(sin * h + cos * w);

                SKBitmap rotated = new SKBitmap(newW, newH, bmp.Info.ColorType, bmp.Info.AlphaType);
                using (SKCanvas c = new SKCanvas(rotated))
                {
                    // Starts fully transparent, so the corners left empty by the rotation add
                    // nothing when the result is drawn.
                    c.Clear();
                    // Moves the origin to the new centre, rotates, then moves back by half the
                    // source size, so the source turns about its own centre.
                    c.Translate(newW / 2f, newH / 2f);
                    c.RotateDegrees(angleDegrees);
                    c.Translate(-w / 2f, -h / 2f);
                    c.DrawBitmap(bmp, default(SKPoint));
                }

                // Stored under the lock, so two renderers never build the same rotation twice.
                ROTATE_BITMAP_CACHE[key] = rotated;
                return rotated;
            }
        }

        /// <summary>
        /// Top of everything above the side body when the tubes are vertical: the upper pipe at
        /// 150, or the cover strip at 56 when any cover exists.
        /// </summary>
        private static float GetVerticalTubesTopEnvelopeY(QuoteContext ctx)
        {
            float envelopeY = Layout.HorizontalPipeTopY;

            // Math.Min keeps whichever of the two edges is higher on the drawing.
            if (ctx.hasCoverPlates || ctx.hasCoverBox)
                envelopeY = Math.Min(envelopeY, Layout.SideTopStripY);

            return envelopeY;
        }

        /// <summary>
        /// Bottom of everything below the side body when the tubes are vertical: the lower pipe's
        /// bottom, or the bottom cover strip's bottom when it reaches lower.
        /// </summary>
        private static float GetVerticalTubesBottomEnvelopeY(QuoteContext ctx)
        {
            float envelopeY = Layout.HorizontalPipeBottomY + HORIZONTAL_PIPE_SIDE.Height;

            if (ctx.hasCoverPlates)
            {
                // Uses the same 90-degree rotation the strips are sized from, cached by Rotate.
                SKBitmap bottomCoverPlate = Rotate(SIDE_COVER_PLATE_SIDE, DEG_90);
                envelopeY = Math.Max(envelopeY, Layout.SideBottomStripY + bottomCoverPlate.Height);
            }

            if (ctx.hasCoverBox)
            {
                SKBitmap bottomCoverBox = Rotate(SIDE_COVER_BOX_HEADERS, DEG_90);
                envelopeY = Math.Max(envelopeY, Layout.SideBottomStripY + bottomCoverBox.Height);
            }

            return envelopeY;
        }

        /// <summary>
        /// Rays for the vertical-tubes S1 and S2 quotes stop on frame, headers or any cover colour,
        /// so the tails reach whichever of them comes first.
        /// </summary>
        private static SKColor[] GetVerticalTubesFrameQuoteHitColors(QuoteContext ctx)
            => new[] { ctx.frameHitColor, ctx.headersHitColor, ctx.coverBoxesHitColor, ctx.coverPlates1HitColor, ctx.coverPlates2HitColor };
    }
}
