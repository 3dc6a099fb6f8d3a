/*
 * Static sizing rules for a finned coil and its frame, working from coil data such as row count,
 * row pitch, tube count and pitch, header and distributor outer diameters, materials and weight.
 * Overall length is finned length plus an end allowance, built by GetExtraSpaceLength from
 * GetQuoteD, which combines GetTotalHeaderHeightSize, GetTotalDistributorSizeNEW and
 * GetExtraCoversSize. Overall depth and the X interaxes come either from the two read-only lookup
 * tables, keyed by the header index from TryGetPipeHeaderIndex plus row pitch and distribution
 * height, or from formulas built on GetHeadersXInteraxis. The rest are independent rules for
 * thicknesses, supports, stacked sections, shoulder lengths and tube count. No field is written
 * after initialisation, so methods can be called in any order.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace AlvaNix
{
    /// <summary>
    /// Frame Rules documented in Confluence. Almost referenced from Evaporators File
    /// </summary>
    public static class FrameRules
    {
        /// <summary>
        /// Added by GetExtraCoversSize when there are cover plates or a tray.
        /// </summary>
        public const double DEFAULT_COVER_PLATE_EXTRA_SIZE = 10;
        /// <summary>
        /// Used both as the cover box allowance in GetExtraCoversSize and as the extra leg length
        /// in GetExtraSpaceLength when both headers sit on the same side.
        /// </summary>
        public const double DEFAULT_COVER_BOXES_EXTRA_SIZE = 10;
        public const double DEFAULT_TRAY_EXTRA_SIZE_HEIGHT = 30;
        public const double DEFAULT_CAPILLARS_PROCESSING_EXTRA_SIZE = 30;
        /// <summary>
        /// Clearance added once per item in the depth sums, once in GetOverallDepth_NEW's
        /// counter-distributor case and as a fixed value in the interaxis depth formulas.
        /// GetShouldersFoldersLength also reuses it as its 20 shoulder length.
        /// </summary>
        public const double DEFAULT_ITEMS_SPACE_FOR_DEPTH = 20;
        /// <summary>
        /// Besides its name, GetShouldersFoldersLength uses it as the 50 shoulder length for finned
        /// lengths from 5000 to 6000.
        /// </summary>
        public const double MAX_CAPILLARS_PROCESSING_EXTRA_SIZE = 50;
        public const double MIN_HEADERS_DISTANCE = 10;
        /// <summary>
        /// Added to GetOverallDepth's result when cover boxes are present, and reused by
        /// GetShouldersFoldersLength as the 60 shoulder length beyond 6000.
        /// </summary>
        public const double DEFAULT_CALC_COVER_BOXES_EXTRA_SIZE = 60;
        public const int QUOTE_D_APPROX_FACTOR = 5;
        public const int QUOTE_S_APPROX_FACTOR = 5;


        #region OVERALL DIMENSIONS

        /// <summary>
        /// Minimum central X interaxis per row count, read only by GetXInteraxis. The key is
        /// (header index from PIPES_ODMM_RANGES, row pitch, standard distribution height), and
        /// array slot rowsCount - 1 holds the value for 1 to 10 rows. Beyond 10 rows GetXInteraxis
        /// adds one row pitch per extra row to the last slot. The 45 mm entries are all zero, so
        /// they yield 0 up to 10 rows and only the per-row extension above that.
        /// </summary>
        private static readonly Dictionary<(int, double, int), double[]> ZALRIRO_STD_INTER_X_TABLE = new Dictionary<(int, double, int), double[]>
        {
            // Standard distribution heigh 25mm
            { (0, 21.65, 25), new double[] { 28, 28, 43, 43, 43, 65, 86, 108, 130, 152 } },
            { (1, 21.65, 25), new double[] { 32, 32, 43, 43, 43, 65, 86, 108, 130, 152 } },
            { (2, 21.65, 25), new double[] { 38, 38, 43, 43, 43, 65, 86, 108, 130, 152 } },
            { (3, 21.65, 25), new double[] { 45, 45, 45, 65, 65, 65, 86, 108, 130, 152 } },
            { (4, 21.65, 25), new double[] { 52, 52, 52, 65, 65, 65, 86, 108, 130, 152 } },
            { (5, 21.65, 25), new double[] { 58, 58, 58, 65, 65, 65, 86, 108, 130, 152 } },
            { (6, 21.65, 25), new double[] { 64, 64, 64, 65, 65, 65, 86, 108, 130, 152 } },
            { (7, 21.65, 25), new double[] { 86, 86, 86, 86, 86, 86, 86, 108, 130, 152 } },
            { (8, 21.65, 25), new double[] { 99, 99, 99, 99, 99, 108, 108, 108, 130, 152 } },
            { (9, 21.65, 25), new double[] { 118, 118, 118, 118, 118, 118, 130, 130, 130, 152 } },
            { (10, 21.65, 25), new double[] { 143, 143, 143, 143, 143, 143, 143, 152, 152, 152 } },

            // Standard distribution heigh 26mm
            { (0, 21.65, 26), new double[] { 28, 28, 43, 43, 43, 65, 86, 108, 130, 152 } },
            { (1, 21.65, 26), new double[] { 32, 32, 43, 43, 43, 65, 86, 108, 130, 152 } },
            { (2, 21.65, 26), new double[] { 38, 38, 43, 43, 43, 65, 86, 108, 130, 152 } },
            { (3, 21.65, 26), new double[] { 45, 45, 45, 65, 65, 65, 86, 108, 130, 152 } },
            { (4, 21.65, 26), new double[] { 52, 52, 52, 65, 65, 65, 86, 108, 130, 152 } },
            { (5, 21.65, 26), new double[] { 58, 58, 58, 65, 65, 65, 86, 108, 130, 152 } },
            { (6, 21.65, 26), new double[] { 64, 64, 64, 65, 65, 65, 86, 108, 130, 152 } },
            { (7, 21.65, 26), new double[] { 86, 86, 86, 86, 86, 86, 86, 108, 130, 152 } },
            { (8, 21.65, 26), new double[] { 99, 99, 99, 99, 99, 108, 108, 108, 130, 152 } },
            { (9, 21.65, 26), new double[] { 118, 118, 118, 118, 118, 118, 130, 130, 130, 152 } },
            { (10, 21.65, 26), new double[] { 143, 143, 143, 143, 143, 143, 143, 152, 152, 152 } },

            // Standard distribution heigh 30mm
            { (1, 25.98, 30), new double[] { 30, 30, 52, 78, 104, 130, 156, 182, 208, 234 } },
            { (2, 25.98, 30), new double[] { 40, 40, 52, 78, 104, 130, 156, 182, 208, 234 } },
            { (3, 25.98, 30), new double[] { 40, 40, 52, 78, 104, 130, 156, 182, 208, 234 } },
            { (4, 25.98, 30), new double[] { 50, 50, 52, 78, 104, 130, 156, 182, 208, 234 } },
            { (5, 25.98, 30), new double[] { 55, 55, 60, 78, 104, 130, 156, 182, 208, 234 } },
            { (6, 25.98, 30), new double[] { 65, 65, 65, 78, 104, 130, 156, 182, 208, 234 } },
            { (7, 25.98, 30), new double[] { 80, 80, 80, 85, 104, 130, 156, 182, 208, 234 } },
            { (8, 25.98, 30), new double[] { 95, 95, 95, 95, 104, 130, 156, 182, 208, 234 } },
            { (9, 25.98, 30), new double[] { 120, 120, 120, 120, 120, 130, 156, 182, 208, 234 } },
            { (10, 25.98, 30), new double[] { 150, 150, 150, 150, 150, 150, 156, 182, 208, 234 } },

            // Standard distribution heigh 60mm
            { (1, 30, 60), new double[] { 30, 30, 60, 90, 120, 150, 180, 210, 240, 270 } },
            { (2, 30, 60), new double[] { 40, 40, 60, 90, 120, 150, 180, 210, 240, 270 } },
            { (3, 30, 60), new double[] { 40, 40, 60, 90, 120, 150, 180, 210, 240, 270 } },
            { (4, 30, 60), new double[] { 50, 50, 60, 90, 120, 150, 180, 210, 240, 270 } },
            { (5, 30, 60), new double[] { 55, 55, 60, 90, 120, 150, 180, 210, 240, 270 } },
            { (6, 30, 60), new double[] { 65, 65, 65, 90, 120, 150, 180, 210, 240, 270 } },
            { (7, 30, 60), new double[] { 80, 80, 80, 90, 120, 150, 180, 210, 240, 270 } },
            { (8, 30, 60), new double[] { 95, 95, 95, 95, 120, 150, 180, 180, 240, 270 } },
            { (9, 30, 60), new double[] { 120, 120, 120, 120, 120, 150, 180, 180, 240, 270 } },
            { (10, 30, 60), new double[] { 150, 150, 150, 150, 150, 150, 180, 180, 240, 270 } },

            // Standard distribution heigh 40mm
            { (1, 34.64, 40), new double[] { 40, 40, 70, 104, 138, 173, 208, 242, 277, 312 } },
            { (2, 34.64, 40), new double[] { 40, 40, 70, 104, 138, 173, 208, 242, 277, 312 } },
            { (3, 34.64, 40), new double[] { 40, 40, 70, 104, 138, 173, 208, 242, 277, 312 } },
            { (4, 34.64, 40), new double[] { 50, 50, 70, 104, 138, 173, 208, 242, 277, 312 } },
            { (5, 34.64, 40), new double[] { 55, 55, 70, 104, 138, 173, 208, 242, 277, 312 } },
            { (6, 34.64, 40), new double[] { 65, 65, 70, 104, 138, 173, 208, 242, 277, 312 } },
            { (7, 34.64, 40), new double[] { 80, 80, 80, 104, 138, 173, 208, 242, 277, 312 } },
            { (8, 34.64, 40), new double[] { 95, 95, 95, 104, 138, 173, 208, 242, 277, 312 } },
            { (9, 34.64, 40), new double[] { 120, 120, 120, 120, 138, 173, 208, 242, 277, 312 } },
            { (10, 34.64, 40), new double[] { 150, 150, 150, 150, 150, 173, 208, 242, 277, 312 } },

            // Standard distribution heigh 45mm
			// Al valor calculado agregarle al final +45mm, ya que es hasta donde se extiende el distri
            { (1, 38.97, 45), new double[10] },
            { (2, 38.97, 45), new double[10] },
            { (3, 38.97, 45), new double[10] },
            { (4, 38.97, 45), new double[10] },
            { (5, 38.97, 45), new double[10] },
            { (6, 38.97, 45), new double[10] },
            { (7, 38.97, 45), new double[10] },
            { (8, 38.97, 45), new double[10] },
            { (9, 38.97, 45), new double[10] },
            { (10, 38.97, 45), new double[10] },
        };

        /// <summary>
        /// Depth per row count for each header OD class and distribution; trailing zeros in the 25,
        /// 26 and 45 mm rows mark missing entries, which are extended from the last non-zero value.
        /// </summary>
        private static readonly Dictionary<(int, double, int), double[]> ZALRIRO_STD_QUOTE_S_TABLE = new Dictionary<(int, double, int), double[]>
        {
            // Standard distribution heigh 25mm
            { (0, 21.65, 25), new double[] { 65, 80, 100, 120, 145, 165, 185, 210, 230, 250, 275, 295, 320, 345, 370, 395, 420, 445, 470, 495, 520, 545, 570, 595, 620, 0, 0, 0, 0, 0 } },
            { (1, 21.65, 25), new double[] { 75, 80, 100, 120, 145, 165, 185, 210, 230, 250, 275, 295, 320, 345, 370, 395, 420, 445, 470, 495, 520, 545, 570, 595, 620, 0, 0, 0, 0, 0 } },
            { (2, 21.65, 25), new double[] { 85, 85, 100, 120, 145, 165, 185, 210, 230, 250, 275, 295, 320, 345, 370, 395, 420, 445, 470, 495, 520, 545, 570, 595, 620, 0, 0, 0, 0, 0 } },
            { (3, 21.65, 25), new double[] { 100, 100, 100, 120, 145, 165, 185, 210, 230, 250, 275, 295, 320, 345, 370, 395, 420, 445, 470, 495, 520, 545, 570, 595, 620, 0, 0, 0, 0, 0 } },
            { (4, 21.65, 25), new double[] { 115, 115, 115, 125, 145, 165, 185, 210, 230, 250, 275, 295, 320, 345, 370, 395, 420, 445, 470, 495, 520, 545, 570, 595, 620, 0, 0, 0, 0, 0 } },
            { (5, 21.65, 25), new double[] { 125, 125, 125, 135, 145, 165, 185, 210, 230, 250, 275, 295, 320, 345, 370, 395, 420, 445, 470, 495, 520, 545, 570, 595, 620, 0, 0, 0, 0, 0 } },
            { (6, 21.65, 25), new double[] { 150, 150, 150, 150, 165, 165, 185, 210, 230, 250, 275, 295, 320, 345, 370, 395, 420, 445, 470, 495, 520, 545, 570, 595, 620, 0, 0, 0, 0, 0 } },
            { (7, 21.65, 25), new double[] { 185, 185, 185, 185, 185, 185, 185, 210, 230, 250, 275, 295, 320, 345, 370, 395, 420, 445, 470, 495, 520, 545, 570, 595, 620, 0, 0, 0, 0, 0 } },
            { (8, 21.65, 25), new double[] { 210, 210, 210, 210, 210, 220, 220, 220, 240, 260, 285, 305, 330, 355, 380, 405, 430, 455, 480, 505, 530, 555, 580, 605, 630, 0, 0, 0, 0, 0 } },
            { (9, 21.65, 25), new double[] { 245, 245, 245, 245, 245, 245, 260, 260, 260, 280, 300, 325, 350, 375, 400, 425, 450, 475, 500, 525, 550, 575, 600, 625, 650, 0, 0, 0, 0, 0 } },
            { (10, 21.65, 25), new double[] { 295, 295, 295, 295, 295, 295, 295, 305, 305, 305, 325, 350, 375, 400, 425, 450, 475, 500, 525, 550, 575, 600, 625, 650, 675, 0, 0, 0, 0, 0 } },

            // Standard distribution heigh 26mm
            { (0, 21.65, 26), new double[] { 105, 130, 150, 170, 195, 215, 235, 260, 280, 300, 325, 345, 370, 395, 420, 445, 470, 495, 520, 545, 570, 595, 620, 645, 670, 0, 0, 0, 0, 0 } },
            { (1, 21.65, 26), new double[] { 105, 130, 150, 170, 195, 215, 235, 260, 280, 300, 325, 345, 370, 395, 420, 445, 470, 495, 520, 545, 570, 595, 620, 645, 670, 0, 0, 0, 0, 0 } },
            { (2, 21.65, 26), new double[] { 105, 130, 150, 170, 195, 215, 235, 260, 280, 300, 325, 345, 370, 395, 420, 445, 470, 495, 520, 545, 570, 595, 620, 645, 670, 0, 0, 0, 0, 0 } },
            { (3, 21.65, 26), new double[] { 105, 130, 150, 170, 195, 215, 235, 260, 280, 300, 325, 345, 370, 395, 420, 445, 470, 495, 520, 545, 570, 595, 620, 645, 670, 0, 0, 0, 0, 0 } },
            { (4, 21.65, 26), new double[] { 115, 130, 150, 170, 195, 215, 235, 260, 280, 300, 325, 345, 370, 395, 420, 445, 470, 495, 520, 545, 570, 595, 620, 645, 670, 0, 0, 0, 0, 0 } },
            { (5, 21.65, 26), new double[] { 125, 130, 150, 170, 195, 215, 235, 260, 280, 300, 325, 345, 370, 395, 420, 445, 470, 495, 520, 545, 570, 595, 620, 645, 670, 0, 0, 0, 0, 0 } },
            { (6, 21.65, 26), new double[] { 150, 150, 150, 170, 195, 215, 235, 260, 280, 300, 325, 345, 370, 395, 420, 445, 470, 495, 520, 545, 570, 595, 620, 645, 670, 0, 0, 0, 0, 0 } },
            { (7, 21.65, 26), new double[] { 185, 185, 185, 185, 195, 215, 235, 260, 280, 300, 325, 345, 370, 395, 420, 445, 470, 495, 520, 545, 570, 595, 620, 645, 670, 0, 0, 0, 0, 0 } },
            { (8, 21.65, 26), new double[] { 210, 210, 210, 210, 210, 220, 235, 260, 280, 300, 325, 345, 370, 395, 420, 445, 470, 495, 520, 545, 570, 595, 620, 645, 670, 0, 0, 0, 0, 0 } },
            { (9, 21.65, 26), new double[] { 245, 245, 245, 245, 245, 245, 260, 260, 280, 300, 325, 345, 370, 395, 420, 445, 470, 495, 520, 545, 570, 595, 620, 645, 670, 0, 0, 0, 0, 0 } },
            { (10, 21.65, 26), new double[] { 295, 295, 295, 295, 295, 295, 295, 305, 305, 305, 325, 345, 370, 395, 420, 445, 470, 495, 520, 545, 570, 595, 620, 645, 670, 0, 0, 0, 0, 0 } },

            // Standard distribution heigh 30mm
            { (1, 25.98, 30), new double[] { 100, 100, 130, 160, 190, 220, 250, 320, 320, 340, 410, 440, 470, 500, 530, 560, 590, 620, 650, 680, 710, 740, 770, 800, 830, 860, 890, 920, 950, 980 } },
            { (2, 25.98, 30), new double[] { 100, 100, 130, 160, 190, 220, 250, 320, 320, 340, 410, 440, 470, 500, 530, 560, 590, 620, 650, 680, 710, 740, 770, 800, 830, 860, 890, 920, 950, 980 } },
            { (3, 25.98, 30), new double[] { 100, 100, 130, 160, 190, 220, 250, 320, 320, 340, 410, 440, 470, 500, 530, 560, 590, 620, 650, 680, 710, 740, 770, 800, 830, 860, 890, 920, 950, 980 } },
            { (4, 25.98, 30), new double[] { 100, 100, 130, 160, 190, 220, 250, 320, 320, 340, 410, 440, 470, 500, 530, 560, 590, 620, 650, 680, 710, 740, 770, 800, 830, 860, 890, 920, 950, 980 } },
            { (5, 25.98, 30), new double[] { 130, 130, 130, 160, 190, 220, 250, 320, 320, 340, 410, 440, 470, 500, 530, 560, 590, 620, 650, 680, 710, 740, 770, 800, 830, 860, 890, 920, 950, 980 } },
            { (6, 25.98, 30), new double[] { 130, 130, 130, 160, 190, 220, 250, 320, 320, 340, 410, 440, 470, 500, 530, 560, 590, 620, 650, 680, 710, 740, 770, 800, 830, 860, 890, 920, 950, 980 } },
            { (7, 25.98, 30), new double[] { 160, 160, 160, 190, 220, 250, 280, 320, 340, 370, 410, 440, 470, 500, 530, 560, 590, 620, 650, 680, 710, 740, 770, 800, 830, 860, 890, 920, 950, 980 } },
            { (8, 25.98, 30), new double[] { 190, 190, 190, 190, 220, 250, 280, 320, 340, 370, 410, 440, 470, 500, 530, 560, 590, 620, 650, 680, 710, 740, 770, 800, 830, 860, 890, 920, 950, 980 } },
            { (9, 25.98, 30), new double[] { 250, 250, 250, 250, 250, 280, 320, 320, 370, 390, 410, 440, 470, 500, 530, 560, 590, 620, 650, 680, 710, 740, 770, 800, 830, 860, 890, 920, 950, 980 } },
            { (10, 25.98, 30), new double[] { 320, 320, 320, 320, 320, 320, 320, 370, 390, 420, 440, 470, 500, 530, 560, 590, 620, 620, 650, 680, 710, 740, 770, 800, 830, 860, 890, 920, 950, 980 } },

            // Standard distribution heigh 60mm
            { (1, 30, 60), new double[] { 100, 100, 130, 160, 190, 220, 250, 320, 320, 340, 410, 440, 470, 500, 530, 560, 590, 620, 650, 680, 710, 740, 770, 800, 830, 860, 890, 920, 950, 980 } },
            { (2, 30, 60), new double[] { 100, 100, 130, 160, 190, 220, 250, 320, 320, 340, 410, 440, 470, 500, 530, 560, 590, 620, 650, 680, 710, 740, 770, 800, 830, 860, 890, 920, 950, 980 } },
            { (3, 30, 60), new double[] { 100, 100, 130, 160, 190, 220, 250, 320, 320, 340, 410, 440, 470, 500, 530, 560, 590, 620, 650, 680, 710, 740, 770, 800, 830, 860, 890, 920, 950, 980 } },
            { (4, 30, 60), new double[] { 100, 100, 130, 160, 190, 220, 250, 320, 320, 340, 410, 440, 470, 500, 530, 560, 590, 620, 650, 680, 710, 740, 770, 800, 830, 860, 890, 920, 950, 980 } },
            { (5, 30, 60), new double[] { 130, 130, 130, 160, 190, 220, 250, 320, 320, 340, 410, 440, 470, 500, 530, 560, 590, 620, 650, 680, 710, 740, 770, 800, 830, 860, 890, 920, 950, 980 } },
            { (6, 30, 60), new double[] { 130, 130, 130, 160, 190, 220, 250, 320, 320, 340, 410, 440, 470, 500, 530, 560, 590, 620, 650, 680, 710, 740, 770, 800, 830, 860, 890, 920, 950, 980 } },
            { (7, 30, 60), new double[] { 160, 160, 160, 190, 220, 250, 280, 320, 340, 370, 410, 440, 470, 500, 530, 560, 590, 620, 650, 680, 710, 740, 770, 800, 830, 860, 890, 920, 950, 980 } },
            { (8, 30, 60), new double[] { 190, 190, 190, 190, 220, 250, 280, 320, 340, 370, 410, 440, 470, 500, 530, 560, 590, 620, 650, 680, 710, 740, 770, 800, 830, 860, 890, 920, 950, 980 } },
            { (9, 30, 60), new double[] { 250, 250, 250, 250, 250, 280, 320, 320, 370, 390, 410, 440, 470, 500, 530, 560, 590, 620, 650, 680, 710, 740, 770, 800, 830, 860, 890, 920, 950, 980 } },
            { (10, 30, 60), new double[] { 320, 320, 320, 320, 320, 320, 320, 370, 390, 420, 440, 470, 500, 530, 560, 590, 620, 620, 650, 680, 710, 740, 770, 800, 830, 860, 890, 920, 950, 980 } },

            // Standard distribution heigh 40mm
            { (1, 34.64, 40), new double[] { 100, 160, 190, 220, 250, 280, 320, 350, 390, 410, 450, 480, 520, 550, 590, 620, 660, 690, 730, 760, 800, 830, 870, 900, 930, 970, 1000, 1040, 1070, 1110 } },
            { (2, 34.64, 40), new double[] { 100, 160, 190, 220, 250, 280, 320, 350, 390, 410, 450, 480, 520, 550, 590, 620, 660, 690, 730, 760, 800, 830, 870, 900, 930, 970, 1000, 1040, 1070, 1110 } },
            { (3, 34.64, 40), new double[] { 100, 160, 190, 220, 250, 280, 320, 350, 390, 410, 450, 480, 520, 550, 590, 620, 660, 690, 730, 760, 800, 830, 870, 900, 930, 970, 1000, 1040, 1070, 1110 } },
            { (4, 34.64, 40), new double[] { 100, 160, 190, 220, 250, 280, 320, 350, 390, 410, 450, 480, 520, 550, 590, 620, 660, 690, 730, 760, 800, 830, 870, 900, 930, 970, 1000, 1040, 1070, 1110 } },
            { (5, 34.64, 40), new double[] { 130, 160, 190, 220, 250, 280, 320, 350, 390, 410, 450, 480, 520, 550, 590, 620, 660, 690, 730, 760, 800, 830, 870, 900, 930, 970, 1000, 1040, 1070, 1110 } },
            { (6, 34.64, 40), new double[] { 130, 160, 190, 220, 250, 280, 320, 350, 390, 410, 450, 480, 520, 550, 590, 620, 660, 690, 730, 760, 800, 830, 870, 900, 930, 970, 1000, 1040, 1070, 1110 } },
            { (7, 34.64, 40), new double[] { 160, 160, 190, 220, 250, 280, 320, 350, 390, 410, 450, 480, 520, 550, 590, 620, 660, 690, 730, 760, 800, 830, 870, 900, 930, 970, 1000, 1040, 1070, 1110 } },
            { (8, 34.64, 40), new double[] { 190, 190, 190, 220, 250, 390, 320, 350, 390, 410, 450, 480, 520, 550, 590, 620, 660, 690, 730, 760, 800, 830, 870, 900, 930, 970, 1000, 1040, 1070, 1110 } },
            { (9, 34.64, 40), new double[] { 250, 250, 250, 250, 280, 320, 340, 370, 410, 440, 480, 510, 550, 580, 620, 650, 690, 720, 760, 790, 830, 860, 900, 930, 960, 1000, 1030, 1070, 1100, 1140 } },
            { (10, 34.64, 40), new double[] { 300, 300, 300, 300, 300, 320, 390, 390, 420, 460, 500, 530, 570, 600, 640, 670, 710, 740, 780, 810, 850, 880, 920, 950, 980, 1020, 1050, 1090, 1120, 1160 } },

            // Standard distribution heigh 45mm
            { (1, 38.97, 45), new double[] { 100, 140, 180, 220, 255, 295, 335, 375, 415, 450, 490, 530, 570, 610, 645, 685, 725, 765, 805, 840, 880, 920, 960, 1000, 0, 0, 0, 0, 0, 0 } },
            { (2, 38.97, 45), new double[] { 100, 140, 180, 220, 255, 295, 335, 375, 415, 450, 490, 530, 570, 610, 645, 685, 725, 765, 805, 840, 880, 920, 960, 1000, 0, 0, 0, 0, 0, 0 } },
            { (3, 38.97, 45), new double[] { 100, 140, 180, 220, 255, 295, 335, 375, 415, 450, 490, 530, 570, 610, 645, 685, 725, 765, 805, 840, 880, 920, 960, 1000, 0, 0, 0, 0, 0, 0 } },
            { (4, 38.97, 45), new double[] { 100, 140, 180, 220, 255, 295, 335, 375, 415, 450, 490, 530, 570, 610, 645, 685, 725, 765, 805, 840, 880, 920, 960, 1000, 0, 0, 0, 0, 0, 0 } },
            { (5, 38.97, 45), new double[] { 115, 140, 180, 220, 255, 295, 335, 375, 415, 450, 490, 530, 570, 610, 645, 685, 725, 765, 805, 840, 880, 920, 960, 1000, 0, 0, 0, 0, 0, 0 } },
            { (6, 38.97, 45), new double[] { 140, 140, 180, 220, 255, 295, 335, 375, 415, 450, 490, 530, 570, 610, 645, 685, 725, 765, 805, 840, 880, 920, 960, 1000, 0, 0, 0, 0, 0, 0 } },
            { (7, 38.97, 45), new double[] { 170, 170, 180, 220, 255, 295, 335, 375, 415, 450, 490, 530, 570, 610, 645, 685, 725, 765, 805, 840, 880, 920, 960, 1000, 0, 0, 0, 0, 0, 0 } },
            { (8, 38.97, 45), new double[] { 195, 195, 195, 220, 255, 295, 335, 375, 415, 450, 490, 530, 570, 610, 645, 685, 725, 765, 805, 840, 880, 920, 960, 1000, 0, 0, 0, 0, 0, 0 } },
            { (9, 38.97, 45), new double[] { 245, 245, 245, 245, 255, 295, 335, 375, 415, 450, 490, 530, 570, 610, 645, 685, 725, 765, 805, 840, 880, 920, 960, 1000, 0, 0, 0, 0, 0, 0 } },
            { (10, 38.97, 45), new double[] { 300, 300, 300, 300, 300, 300, 335, 375, 415, 450, 490, 530, 570, 610, 645, 685, 725, 765, 805, 840, 880, 920, 960, 1000, 0, 0, 0, 0, 0, 0 } },
        };

        /// <summary>
        /// Upper outer-diameter bounds paired with a header index, sorted ascending.
        /// TryGetPipeHeaderIndex takes the first bound that is not below the OD, so the order is
        /// what makes each index cover the span above the previous bound.
        /// </summary>
        private static readonly (double, int)[] PIPES_ODMM_RANGES = new[]
        {
            (9.52, 0),
            (22, 1),
            (28, 2),
            (35, 3),
            (42.4, 4),
            (54, 5),
            (60.3, 6),
            (76.1, 7),
            (88.9, 8),
            (114.3, 9),
            (219.1, 10)
        };

        /// <summary>
        /// Maps a header OD to the index used as the first key part of both lookup tables. It
        /// returns false with index 0 when the OD exceeds the last bound of 219.1. Callers ignore
        /// the bool, so an oversized OD is looked up as index 0. Only the 25 and 26 mm tables have
        /// index 0 rows, so for other pitches that lookup finds nothing.
        /// </summary>
        private static bool TryGetPipeHeaderIndex(double maxHeaderOD, out int headerIndex)
        {
            foreach (var range in PIPES_ODMM_RANGES)
            {
                var odMm = range.Item1;
                var index = range.Item2;

                // Bounds are inclusive. An OD of exactly 22 gives index 1, 40 falls through to
                // 42.4 and gives index 4, and anything up to 9.52 gives 0.
                if (maxHeaderOD <= odMm)
                {
                    headerIndex = index;
                    return true;
                }
            }

            headerIndex = 0;
            return false;
        }

        /// <summary>
        /// Overall length is finned length plus the end allowance from GetExtraSpaceLength.
        /// stdDistribHeight is passed on as the headers height. For example, finned length 2000
        /// with an allowance of 190 gives 2190.
        /// </summary>
        public static double GetOverallLength(double finnedLength, double maxHeaderOD, double maxDistribOD, bool hasCoverPlate, 
                                              bool hasCoverBoxes, bool isHighEfficiencyCircuitation, double stdDistribHeight, 
                                              bool hasOppositeHeaders, double bendsStdHeight, bool hasTray, bool isSingleCircuit)
        {
            double extraSize = GetExtraSpaceLength(maxHeaderOD, maxDistribOD, hasCoverPlate, hasCoverBoxes, isHighEfficiencyCircuitation, 
                                                  stdDistribHeight, hasOppositeHeaders, bendsStdHeight, hasTray, isSingleCircuit);
            return finnedLength + extraSize;
        }

        /// <summary>
        /// Plain sum of finned height and the two folder lengths. GetYInteraxis uses it to rebuild
        /// the total height from tube count times tube pitch.
        /// </summary>
        public static double GetOverallHeight(double finnedHeight, double topFolder, double bottomFolder)
        {
            return finnedHeight + topFolder + bottomFolder;
        }

        /// <summary>
        /// Depth from the standard S table, raised to GetEvapOverallDepth's panel depth when
        /// capillaries are present, and plus 60 when there are cover boxes. It returns 0 when the
        /// pitch or header index has no table entry or rowsCount is not positive. The 0 in this
        /// case comes from the method, not from the table.
        /// </summary>
        public static double GetOverallDepth(int rowsCount, double rowPitch, double maxHeaderOD, double maxDistributorOD, double dropEliminatorExtraDepth,
                                             double capillarsOD, bool isBrassDistributor, int interlacedCircuitsCount, bool hasDoubleDistributor, bool hasCoverBoxes)
        {
            double evapDepth;
            double rowsDepth = 0; //if capillarsOD == 0 --> mecánico, so it's calculated only depending on rows

            // A positive capillary OD selects the evaporator path. With 0 the table value alone
            // decides, because rowsDepth stays 0 in the final Math.Max.
            if (capillarsOD > 0)
            {
                rowsDepth = GetEvapOverallDepth(rowsCount, rowPitch, maxHeaderOD, maxDistributorOD, isBrassDistributor, 
                                                capillarsOD, dropEliminatorExtraDepth, interlacedCircuitsCount, hasDoubleDistributor);
            }

            // The success flag is discarded. An OD above 219.1 is looked up as index 0, which
            // exists only for the 21.65 pitch.
            TryGetPipeHeaderIndex(maxHeaderOD, out var headerIndexByOD);

            // Converts the pitch to the distribution height that forms the third key part. 21.65
            // always maps to 25, so the 26 mm rows are not selected here. An unmatched pitch
            // leaves 0, and no key has height 0.
            var quoteSRowPitchIndex = 0;
            if (Utils.AreSimilar(rowPitch, 21.65))
            {
                quoteSRowPitchIndex = 25; //Standard distribution heigh 25mm (21.65° Row Pitch)
            }
            else if (Utils.AreSimilar(rowPitch, 25.98))
            {
                quoteSRowPitchIndex = 30; //Standard distribution heigh 30mm (25.98° Row Pitch)
            }
			else if (Utils.AreSimilar(rowPitch, 30))
            {
                quoteSRowPitchIndex = 60; //Standard distribution heigh 60mm (30°, 10/11" Row Pitch)
            }
            else if (Utils.AreSimilar(rowPitch, 34.64))
            {
                quoteSRowPitchIndex = 40; //Standard distribution heigh 40mm (34.64° Row Pitch)
            }
            else if (Utils.AreSimilar(rowPitch, 38.97))
            {
                quoteSRowPitchIndex = 45; //Standard distribution heigh 45mm (38.97° Row Pitch)
            }

            // The key holds rowPitch itself, not a snapped value. A pitch that AreSimilar accepts
            // but that is not exactly equal to the table's double finds no entry and ends at the
            // return 0 below.
            if (ZALRIRO_STD_QUOTE_S_TABLE.TryGetValue((headerIndexByOD, rowPitch, quoteSRowPitchIndex), out var sValues)
                && rowsCount > 0)
            {
                // The direct value is used only when the slot exists and is non-zero. Otherwise
                // the last non-zero value is extended by Math.Ceiling(rowPitch) for each row past
                // the count of non-zero slots. For example, 26 rows at 38.97 with header index 3:
                // 24 non-zero slots end at 1000, plus 39 × 2 = 78, gives 1078 plus the drop
                // eliminator depth. 32 rows at 25.98 gives 980 + 26 × 2 = 1032.
                if (rowsCount <= sValues.Length && sValues[rowsCount - 1] > 0)
                {
                    // Example: 3 rows at 25.98 with a 40 OD header (index 4) reads slot 2 of (4,
                    // 25.98, 30), which is 130, plus dropEliminatorExtraDepth, rounded to one
                    // decimal.
                    evapDepth = Math.Round(sValues[rowsCount - 1] + dropEliminatorExtraDepth, 1);

                }
                else
                {
                    //(rowsCount - sValues.Length) we add 1s for each missing row + DropElim Space + Round to Math.Ceiling(rowsPitch)
                    evapDepth = Math.Round(sValues.Last(v => v > 0) + dropEliminatorExtraDepth + Math.Ceiling(rowPitch) * (rowsCount - sValues.Count(v => v > 0)), 1);
                }
                
                // The larger of the table and panel depths wins, then the flat cover box allowance
                // is added without further rounding. For example, 130 against a panel depth of 125
                // with cover boxes gives 190.
                return Math.Max(evapDepth, rowsDepth) + (hasCoverBoxes ? DEFAULT_CALC_COVER_BOXES_EXTRA_SIZE : 0);
            }

            // Reached when no table entry matches or rowsCount is 0 or negative. The panel depth
            // computed above is discarded in that case.
            return 0;
        }

        /// <summary>
        /// Formula-based depth, rounded to a multiple of 5, with getMinimum choosing between a
        /// minimum and a normal variant. A positive counterDistributor short-circuits to a fixed
        /// distributor-stack depth. Otherwise the result is the larger of a bending/fixing space
        /// (from expansion tool, welding, rivets and patelettas) and a header interaxis space from
        /// GetHeadersXInteraxis, plus the drop eliminator depth.
        /// </summary>
        public static double GetOverallDepth_NEW(bool getMinimum,
                                                 int rowsCount,
                                                 double rowPitch,
                                                 int tubesPerRowCount,
                                                 int circuitsNumber,
                                                 double inletOD,
                                                 double outletOD,  
                                                 int interlacedCircuitsCount,
                                                 double frameThickness, 
                                                 bool isVerticalAirFlow,
                                                 double counterFolderLength,
                                                 double dropEliminatorExtraDepth,
                                                 double patelettasLength,
                                                 double expansionToolDiam,
                                                 double riveredDiam,
                                                 bool hasHorizontalSupports,
                                                 double distributorsOd,
                                                 double capillarsOD,
                                                 int fedLinesCount,
                                                 int counterDistributor,
                                                 bool isWelded,
                                                 bool hasHighEffCircuitation)
        {
            // Rules are: In welded, expansion tool diameter must be greater than tubes' inferior quote (rowPitch)
            // In riveted, add diameter of rivered. If add patteletas, they should not bend more than R50.  
            if (counterDistributor > 0)
            {
                // Capillary allowance by OD: up to 5 gives 30, up to 6 gives 35, above that 40.
                // This matches the non-brass branch of GetEvapOverallDepth.
                var nopDistributoresCapilarWidth = capillarsOD <= 5 ? 30 : capillarsOD <= 6 ? 35 : 40;

                // Example: distributor OD 30, capillary OD 6 (35), outlet OD 42: 30 + 35 + 40 + 42
                // + 20 = 167 before rounding to a multiple of 5.
                var overallDepthCounterDistributorMin = distributorsOd + nopDistributoresCapilarWidth + 40 + outletOD + DEFAULT_ITEMS_SPACE_FOR_DEPTH;
                // The minimum variant of a counter-distributor layout is 0. The sum above is used
                // only for the normal variant.
                if (getMinimum)
                {
                    return 0; // If it's maximum, then for contra prof it can be any size
                }

                // Rounding is delegated to Utils.RoundToMultiple with step 5.
                return Utils.RoundToMultiple(overallDepthCounterDistributorMin, 5); // To be used if is empty
            }

            // Half the rivet diameter. Doubled in verticalBaseSolutionSpaceNeeded, so the full
            // diameter ends up in that sum.
            var CRiveradosMasPatelettas = riveredDiam / 2;
            // Raw tube-bundle depth, for example 4 rows × 25.98 = 103.92. The branches below add
            // allowances on top of this value.
            var rowsDepth = rowPitch * rowsCount;

            double multiuseSpaceNeeded;

            // They must be added.
            if ((expansionToolDiam - rowPitch) > 0)
            {
                // The tool's excess over the row pitch plus 4 and two frame thicknesses. Example:
                // tool 30, pitch 25.98, 4 rows, frame 2: 103.92 + 4.02 + 4 + 4 = 115.94.
                multiuseSpaceNeeded = rowsDepth + (expansionToolDiam - rowPitch) + 2 * 2 + (2 * frameThickness);//2mm padding for banking, and 2 mm more to avoid losing the bend of the expansor
            }
            else
            {
                // Without an excess tool diameter only 3 plus two frame thicknesses are added.
                // With the same 4 rows and frame 2 this gives 110.92.
                multiuseSpaceNeeded = rowsDepth + 2 + 1 + (2 * frameThickness); //No expansor, bending needs 2 mm, rounding is 1mm
            }

            //PATELETTAS are added for riveted (considering expansion tool), or for welded (if it makes sense)
            if (isWelded)
            {
                // Welding sets a floor of rowsDepth + 2 × (58 − pitch/2). For 4 rows at 25.98 this
                // is 103.92 + 90.02 = 193.94, which beats the 115.94 computed above.
                multiuseSpaceNeeded = Math.Max(multiuseSpaceNeeded, rowsDepth + (2 * (58 - (rowPitch / 2))));
            }

            //Now that we don't use boxes this two are the same
            var verticalBaseSolutionSpaceNeeded = Math.Max(multiuseSpaceNeeded, 2 * (CRiveradosMasPatelettas + (patelettasLength / 2) + 2) + rowsDepth); // Radios from tube + Expansor holes diam (2mm each side) + Patelettas diam 

            // Horizontal supports require the rivet/pateletta space as well, otherwise only the
            // bending space counts.
            var horizontalBaseSolutionNeeded = hasHorizontalSupports ? verticalBaseSolutionSpaceNeeded : multiuseSpaceNeeded;

            // v1 adds a counter folder on each side of the bending space. v3 also considers the
            // rivet/pateletta space and never returns less than v1.
            var overallDepthMinv1 = multiuseSpaceNeeded + (2 * counterFolderLength);            
            var overallDepthMinv3 = Math.Max(overallDepthMinv1, (2 * counterFolderLength) + verticalBaseSolutionSpaceNeeded);
            var overallDepthAbsoluteMinv3 = hasHorizontalSupports ? overallDepthMinv3 : overallDepthMinv1; // If it's horizontal, then we don't have the counter folder lenght between

            // Both calls differ only in the first argument. xLeftInx passes getMinimum false and
            // xRightInx_maxProf passes true, which matters only for multi-circuit, non-vertical,
            // non-HEC layouts where it selects the max or min feed line.
            var xLeftInx = GetHeadersXInteraxis(false, rowsCount, rowPitch, tubesPerRowCount, circuitsNumber, inletOD, outletOD, interlacedCircuitsCount,
                isVerticalAirFlow, hasHighEffCircuitation, fedLinesCount);
            var xRightInx_maxProf = GetHeadersXInteraxis(true, rowsCount, rowPitch, tubesPerRowCount, circuitsNumber, inletOD, outletOD, interlacedCircuitsCount,
                isVerticalAirFlow, hasHighEffCircuitation, fedLinesCount);

            double overallDepth;
            double overallDepthAux;
            // GetHeadersXInteraxis returns 0 only for a single circuit in a single row, so in
            // practice that case falls to the diameter-based formula. It returns -1 when
            // interlacedCircuitsCount is above 1, which this condition also excludes.
            if (interlacedCircuitsCount == 1 && xRightInx_maxProf != 0) // If we are in High Efficiency Circuitation (HEC), we use another calculation
            {
                // Header interaxis plus half of each header OD plus the item clearance, never less
                // than the bare rows depth. Example: interaxis 51.96, ODs 42 and 35, 4 rows at
                // 25.98: 51.96 + 38.5 + 20 = 110.46 against 103.92 gives 110.46.
                overallDepth = Math.Max(xRightInx_maxProf + 0.5 * (inletOD + outletOD) + DEFAULT_ITEMS_SPACE_FOR_DEPTH, rowsCount * rowPitch);
                if (xLeftInx != 0) // for rows pitch 25 we have one interaxis
                {
                    // A zero left interaxis means no second value exists, so the right-hand figure
                    // is reused below.
                    overallDepthAux = Math.Max(xLeftInx + 0.5 * (inletOD + outletOD) + DEFAULT_ITEMS_SPACE_FOR_DEPTH, rowsCount * rowPitch);
                }
                else
                {
                    overallDepthAux = overallDepth;
                }
            }
            else
            {
                var diameter = inletOD + outletOD; 

                // Stacks both header ODs per interlaced circuit with 30 between circuits and 40
                // overall. Example: 2 circuits, ODs 42 and 35: 154 + 30 + 40 = 224, compared
                // against rows × pitch.
                overallDepth = overallDepthAux = Math.Max(diameter * interlacedCircuitsCount + 2 * (interlacedCircuitsCount - 1) * 15 + 40,  rowsCount * rowPitch);
            }

            if (getMinimum)
            {
                // The minimum variant combines the support-dependent space with the left-call
                // interaxis depth.
                return Utils.RoundToMultiple(Math.Max(horizontalBaseSolutionNeeded, overallDepthAux) + dropEliminatorExtraDepth, 5); // To be used for Width
            }

            // The normal variant combines the folder-inclusive space with the right-call interaxis
            // depth. Both variants add the drop eliminator depth before rounding to 5.
            return Utils.RoundToMultiple(Math.Max(overallDepthAbsoluteMinv3, overallDepth) + dropEliminatorExtraDepth, 5); // To be used for Width
        }

        /// <summary>
        /// Panel depth for an evaporator with capillary distributors. Per interlaced circuit it
        /// sums capillary width, distributor OD and header OD, then adds 20 per capillary gap,
        /// takes at least the rows depth, adds the drop eliminator and rounds to 5. GetOverallDepth
        /// compares this against its table value.
        /// </summary>
        private static double GetEvapOverallDepth(int rowsCount, double rowPitch, double maxHeaderOD, double maxDistributorsODs,
                                                   bool isBrassDistributor, double capillarsOD, double dropEliminatorExtraDepth,
                                                   int interlacedCircuitsCount, bool hasDoubleDistributor)
        {
            double distributorCapilarWidth;

            //PANEL
            var capillaryCount = interlacedCircuitsCount * 2 + (hasDoubleDistributor ? interlacedCircuitsCount : 0) + 1;
            // Brass distributors take 5 less than the others in each OD band. Bands are OD up to
            // 5, up to 6, and above 6.
            if (isBrassDistributor)
            {
                distributorCapilarWidth = capillarsOD <= 5 ? 25 : capillarsOD <= 6 ? 30 : 35; 
            }
            else
            {
                distributorCapilarWidth = capillarsOD <= 5 ? 30 : capillarsOD <= 6 ? 35 : 40; 
            }

            // Example: 2 interlaced circuits with a double distributor gives 2 × 2 + 2 + 1 = 7
            // gaps, so 140. Adding brass width 30, distributor OD 30 and header OD 42 gives (30 +
            // 30 + 42) × 2 + 140 = 344.
            var evapDepth = (distributorCapilarWidth + maxDistributorsODs + maxHeaderOD) * interlacedCircuitsCount + capillaryCount * DEFAULT_ITEMS_SPACE_FOR_DEPTH;

            var rowsDepth = rowPitch * rowsCount; //if capillarsOD == 0 --> mecánico, so it's calculated only depending on rows

            //PANEL
            return Utils.RoundToMultiple(Math.Max(evapDepth, rowsDepth) + dropEliminatorExtraDepth, 5);
        }

        /// <summary>
        /// Splits frame depth into three X interaxes. With one interlaced circuit (or fewer) the
        /// central value is the S-table minimum and the remaining depth, after the drop eliminator,
        /// is halved onto both sides, with the drop eliminator part added to the right. The first
        /// returned element is the side gap and the second the table value. With more than one
        /// interlaced circuit the work goes to GetXInteraxis_NEW. Unknown pitch or header index
        /// gives a central value of 0.
        /// </summary>
        public static (double leftInteraxis, double centralInteraxis, double rightInteraxis) GetXInteraxis(bool getMinimum, double frameDepth,
                                                                                                            double dropElimExtraDepth, int rowsCount,
                                                                                                            double rowPitch, int tubesPerRowCount,
                                                                                                            int circuitsCount, double inletHeaderOuterDiameter,
                                                                                                            double outletHeaderOuterDiameter, int interlacedCircuitsCount,
                                                                                                            bool isVerticalAirFlow,
                                                                                                            bool isHighEfficiencyCircuitation,
                                                                                                            int fedLinesCount)
        {
            if (interlacedCircuitsCount > 1)
            {
                return GetXInteraxis_NEW(getMinimum, frameDepth, dropElimExtraDepth, rowsCount, rowPitch, tubesPerRowCount, circuitsCount, inletHeaderOuterDiameter,
                    outletHeaderOuterDiameter, interlacedCircuitsCount, isVerticalAirFlow, isHighEfficiencyCircuitation, fedLinesCount);
            }

            // The larger of inlet and outlet OD selects the header index. As in GetOverallDepth,
            // an OD above 219.1 falls back to index 0.
            TryGetPipeHeaderIndex(Math.Max(inletHeaderOuterDiameter, outletHeaderOuterDiameter), out var headerIndexByOD);

            var quoteDRowPitchIndex = 0;
            if (Utils.AreSimilar(rowPitch, 21.65))
            {
                quoteDRowPitchIndex = 25; //Standard distribution heigh 25mm (21.65° Row Pitch)
            }
            else if (Utils.AreSimilar(rowPitch, 25.98))
            {
                quoteDRowPitchIndex = 30; //Standard distribution heigh 30mm (25.98° Row Pitch)
            }
            else if (Utils.AreSimilar(rowPitch, 30))
            {
                quoteDRowPitchIndex = 60; //Standard distribution heigh 60mm (30°, 10/11" Row Pitch)
            }
            else if (Utils.AreSimilar(rowPitch, 34.64))
            {
                quoteDRowPitchIndex = 40; //Standard distribution heigh 40mm (34.64° Row Pitch)
            }
            else if (Utils.AreSimilar(rowPitch, 38.97))
            {
                quoteDRowPitchIndex = 45; //Standard distribution heigh 45mm (38.97° Row Pitch)
            }

            var minQuoteD = 0D;
            // Same exact-double key rule as the S table: the rowPitch passed in must equal the
            // table's pitch value, not just be close to it.
            if (ZALRIRO_STD_INTER_X_TABLE.TryGetValue((headerIndexByOD, rowPitch, quoteDRowPitchIndex), out var dValues)
                && rowsCount > 0)
            {
                // Rows 1 to 10 read their slot directly. For the 45 mm entries every slot is 0.
                if (rowsCount <= dValues.Length)
                {
                    minQuoteD = dValues[rowsCount - 1];
                }
                else
                {
                    // Past 10 rows, one row pitch is added per extra row to the last slot.
                    // Example: 12 rows at 25.98 with index 4 gives 234 + 2 × 25.98 = 285.96.
                    minQuoteD = dValues.Last() + (rowsCount - dValues.Length) * rowPitch;
                }
            }

            // Example: frame depth 400, central 130, drop eliminator 20 gives (400 − 130 − 20) / 2
            // = 125 on the left and 145 on the right, which together with 130 add back to 400.
            var centralInteraxis = (frameDepth - minQuoteD - dropElimExtraDepth) / 2;
            var rightInteraxis = centralInteraxis + dropElimExtraDepth;

            // The named tuple's first slot receives the side gap and its second the table value,
            // so callers reading by name get centralInteraxis in leftInteraxis.
            return (centralInteraxis, minQuoteD, rightInteraxis);
        }

        /// <summary>
        /// Same three-way split as GetXInteraxis, with the central value taken from
        /// GetHeadersXInteraxis instead of a table. The side values hold the distributors and the
        /// drop eliminator side takes the extra depth.
        /// </summary>
        public static (double leftInteraxis, double centralInteraxis, double rightInteraxis) GetXInteraxis_NEW(bool getMinimum,
                                                                                                               double frameDepth,
                                                                                                               double dropElimExtraDepth,
                                                                                                               int rowsCount,
                                                                                                               double rowsPitch,
                                                                                                               int tubesPerRowCount,
                                                                                                               int circuitsCount,
                                                                                                               double inletHeaderOuterDiameter,
                                                                                                               double outletHeaderOuterDiameter,
                                                                                                               int interlacedCircuitsCount,
                                                                                                               bool isVerticalAirFlow,
                                                                                                               bool isHighEfficiencyCircuitation,
                                                                                                               int fedLinesCount)
        {
            // GetXInteraxis forwards here only when interlacedCircuitsCount exceeds 1, and for
            // that count GetHeadersXInteraxis returns -1. In that case each side gap becomes
            // (frameDepth + 1 − dropElimExtraDepth) / 2.
            var headersInteraxis = GetHeadersXInteraxis(getMinimum, rowsCount, rowsPitch, tubesPerRowCount, circuitsCount, inletHeaderOuterDiameter, outletHeaderOuterDiameter,
                interlacedCircuitsCount, isVerticalAirFlow, isHighEfficiencyCircuitation, fedLinesCount);

            // The sides share what is left of frame depth after the headers and drop eliminator.
            // The baffle side then gets the drop eliminator depth back, so the three values sum to
            // frameDepth.
            var distributorsInteraxis = (frameDepth - headersInteraxis - dropElimExtraDepth) / 2;
            var baffleInteraxis = distributorsInteraxis + dropElimExtraDepth;

            return (distributorsInteraxis, headersInteraxis, baffleInteraxis);
        }

        /// <summary>
        /// Splits overall height into top, central and bottom Y interaxes, which always sum to the
        /// overall height rebuilt from tube count, tube pitch and both shoulders. Multi-row or
        /// multi-circuit coils center on the tube span minus the mean header OD. Single-row
        /// single-circuit coils place each header half an OD below or above its shoulder, and
        /// outside minimum mode also shift it by a geometry-dependent offset.
        /// </summary>
        public static (double topInteraxis, double centralInteraxis, double bottomInteraxis) GetYInteraxis(bool getMinimum, GeometryType geometryType,
                                                                                                            int rowsCount, int tubesPerRowCount,
                                                                                                            int circuitsCount, double tubePitch, double inletOD, double outletOD,
                                                                                                            bool isTopInlet, double topShoulderLength,
                                                                                                            double bottomShoulderLength)
        {
            // The tube span stands in for finned height when rebuilding the overall height. For
            // example, 20 tubes at pitch 50 give 1000.
            var tubesHeight = tubesPerRowCount * tubePitch;
            var overallHeight = GetOverallHeight(tubesHeight, topShoulderLength, bottomShoulderLength);

            // A top inlet puts the outlet OD on the left/top side and the inlet OD on the
            // right/bottom side. A bottom inlet swaps them.
            var leftHeaderYInteraxis = isTopInlet ? outletOD : inletOD;
            var rightHeaderYInteraxis = isTopInlet ? inletOD : outletOD;

            double centralTubesIntraxis;
            // The offset is used only in the non-minimum single-row single-circuit branch.
            // Unlisted geometries get 0, like P60.
            switch (geometryType)
            {
                case GeometryType.P40:
                    centralTubesIntraxis = 5;
                    break;

                case GeometryType.P60:
                    centralTubesIntraxis = 0;
                    break;

                case GeometryType.P3012:
                    centralTubesIntraxis = 2.5;
                    break;

                case GeometryType.P45:
                    centralTubesIntraxis = 2.5;
                    break;

                case GeometryType.P25:
                    centralTubesIntraxis = 3.5;
                    break;

                default:
                    centralTubesIntraxis = 0;
                    break;
            }

            double topIntraxis;
            double centralIntraxis;
            double bottomIntraxis;
            if (getMinimum)
            {
                // Example: 20 tubes at 50, shoulders 30 top and 40 bottom (overall 1070), ODs 42
                // left and 35 right. Central = 1000 − 38.5 = 961.5, top = 1070 − 961.5 − 40 − 17.5
                // = 51, bottom = 57.5. The non-minimum branch below computes the same values.
                if (rowsCount > 1 || circuitsCount > 1)
                {
                    centralIntraxis = tubesPerRowCount * tubePitch - (leftHeaderYInteraxis + rightHeaderYInteraxis) / 2;
                    topIntraxis = overallHeight - centralIntraxis - bottomShoulderLength - (rightHeaderYInteraxis / 2);
                    bottomIntraxis = overallHeight - centralIntraxis - topIntraxis;
                }
                else
                {
                    // Example: shoulders 30 and 40, ODs 42 and 35: top 51, bottom 57.5, and
                    // central takes the rest of the overall height.
                    topIntraxis = topShoulderLength + (leftHeaderYInteraxis / 2);
                    bottomIntraxis = bottomShoulderLength + (rightHeaderYInteraxis / 2);
                    centralIntraxis = overallHeight - topIntraxis - bottomIntraxis;
                }

                return (topIntraxis, centralIntraxis, bottomIntraxis);
            }

            // Identical to the minimum-mode multi-row branch, so getMinimum changes only the
            // single-row single-circuit result.
            if (rowsCount > 1 || circuitsCount > 1)
            {
                centralIntraxis = tubesPerRowCount * tubePitch - (leftHeaderYInteraxis + rightHeaderYInteraxis) / 2;
                topIntraxis = overallHeight - centralIntraxis - bottomShoulderLength - (rightHeaderYInteraxis / 2);
                bottomIntraxis = overallHeight - centralIntraxis - topIntraxis;
            }
            else
            {
                // Both ends move inward by the geometry offset. For P40 this is 5, so with the
                // figures above top becomes 46, bottom 52.5, and central grows by 10.
                topIntraxis = topShoulderLength + (leftHeaderYInteraxis / 2) - centralTubesIntraxis;
                bottomIntraxis = bottomShoulderLength + (rightHeaderYInteraxis / 2) - centralTubesIntraxis;
                centralIntraxis = overallHeight - topIntraxis - bottomIntraxis;
            }

            return (topIntraxis, centralIntraxis, bottomIntraxis);
        }

        #endregion

        /// <summary>
        /// End allowance added to the finned length: quoteD for one side plus either a second
        /// quoteD when headers are opposite, or the bends height (plus 10 with cover boxes) when
        /// both headers share a side. Example: quoteD 120, headers on the same side, bends 60 and
        /// cover boxes gives 120 + 70 = 190. Opposite headers give 240.
        /// </summary>
        public static double GetExtraSpaceLength(double maxHeaderOD, double maxDistribOD, bool hasCoverPlate, 
                                                 bool hasCoverBoxes, bool isHighEffCirc, double headersHeight,
                                                 bool hasOppositeHeaders, double bendsHeight, bool hasTray, bool isSingleCircuit)
        {
            //Cara transversal virola [mm] = max(Dh + Xh ; Dd + Xdd ; Ds );
            var quoteD = GetQuoteD(maxHeaderOD, maxDistribOD, headersHeight, bendsHeight,hasCoverPlate, hasCoverBoxes, hasTray, isHighEffCirc, isSingleCircuit);

            // Applies only to the same-side case. The opposite case takes quoteD, which already
            // includes the cover allowance through GetExtraCoversSize.
            var notOppositeHeadersLenDiff = hasCoverBoxes ? DEFAULT_COVER_BOXES_EXTRA_SIZE : 0; //aux fix to add extra size to the legs when cover boxes are included
            var oppositeHeadersLength = quoteD; //for now they are the same sizes

            var bothHeadersSameSide = bendsHeight + notOppositeHeadersLenDiff; // Lateral (H+2Af+2Xg(max)) D6Cu + (10mm)
            //Dim. Total [mm] = Cara transversal virola + Cara transversal cabecera izq [H3Cu -> H8Cu](Distribuidor Std*2 + Xg estadar*2) + Cara transversal cabecera der [H3Cu -> H8Cu](Distribuidor Std*2 + Xg estadar*2)

            var headersLeftAndRightLength = hasOppositeHeaders ? oppositeHeadersLength : bothHeadersSameSide;

            //PANEL
            return quoteD + headersLeftAndRightLength;
        }

        /// <summary>
        /// Returns (accessories, handles) materials for trays from the frame material. Every
        /// material not listed, including anything added to MaterialType later, falls to SS304L for
        /// both.
        /// </summary>
        public static (MaterialType attachmentAccesoriesMaterial, MaterialType attachmentHandlesMaterial) GetDefaultTraysMaterial(MaterialType frameMaterial)
        {
            switch (frameMaterial)
            {
                case MaterialType.Aluminum:
                case MaterialType.AlMg:
                    // As frame is Al, tray base is also Al, so we only need to set accesories and handles material.
                    return (MaterialType.AlMg, MaterialType.AlMg);

                case MaterialType.SS316L:
                    // As frame is Stainless Steel, we will have stainless steel sheets and stainless steel accesories.
                    return (MaterialType.SS316L, MaterialType.SS316L);

                case MaterialType.Copper:
                    // As frame is Cu, we will have galv sheets with cu and galv accesories.
                    return (MaterialType.SS316L, MaterialType.Copper);

                case MaterialType.CuFe2P:
                    // As frame is B98 Cu, we will have a base of galvanized plates sheets with cu and galv accesories.
                    return (MaterialType.SS316L, MaterialType.CuFe2P);

                default:
                    // For all other cases, including CarbonSteel and Peltre models, default will be SS304L.
                    return (MaterialType.SS304L, MaterialType.SS304L);
            }
        }

        /// <summary>
        /// Minimum shoulder thickness as the maximum of three separate criteria: finned length
        /// band, coil weight band and row count. Only steel, aluminium and copper frame groups are
        /// covered. Any other frame material leaves all three at 0 and returns 0.
        /// </summary>
        public static double GetMinimumShouldersThickness(MaterialType frameMaterial, double coilWeight, double finnedLength, int rowsCount)
        {
            double thicknessSizeByLength = 0;
            double thicknessSizeByWeight = 0;
            double thicknessSizeByRows = 0;
            // Bands are inclusive upper bounds checked in ascending order. Example for SS304L:
            // length 3500 gives 2, weight 800 gives 2.5, 12 rows give 2, so the result is 2.5.
            switch (frameMaterial)
            {
                case MaterialType.CarbonSteel:
                case MaterialType.SS304L:
                case MaterialType.SS316L:
                case MaterialType.GalvanizedSteel:
                    if (finnedLength <= 3000)
                    {
                        thicknessSizeByLength = 1.5;
                    }
                    else if (finnedLength <= 4000)
                    {
                        thicknessSizeByLength = 2;
                    }
                    else if (finnedLength <= 6000)
                    {
                        thicknessSizeByLength = 2.5;
                    }
                    else 
                    {
                        thicknessSizeByLength = 3;
                    }

                    if (coilWeight <= 300)
                    {
                        thicknessSizeByWeight = 1.5;
                    }
                    else if (coilWeight <= 500)
                    {
                        thicknessSizeByWeight = 2;
                    }
                    else if (coilWeight <= 1000)
                    {
                        thicknessSizeByWeight = 2.5;
                    }
                    else if (coilWeight <= 2000)
                    {
                        thicknessSizeByWeight = 3;
                    }
                    else
                    {
                        thicknessSizeByWeight = 4;
                    }

                    // More than 11 rows raises the steel floor from 1.5 to 2. For aluminium and
                    // copper both outcomes are 2.
                    thicknessSizeByRows = rowsCount <= 11 ? 1.5 : 2;

                    break;

                case MaterialType.Aluminum:
                case MaterialType.AlMg:
                    if (finnedLength <= 3000)
                    {
                        thicknessSizeByLength = 2;
                    }
                    else if (finnedLength <= 4000)
                    {
                        thicknessSizeByLength = 3;
                    }
                    else if (finnedLength <= 6000)
                    {
                        thicknessSizeByLength = 3;
                    }
                    else
                    {
                        thicknessSizeByLength = 3;
                    }

                    if (coilWeight <= 300)
                    {
                        thicknessSizeByWeight = 2;
                    }
                    else if (coilWeight <= 500)
                    {
                        thicknessSizeByWeight = 3;
                    }
                    else if (coilWeight <= 1000)
                    {
                        thicknessSizeByWeight = 3;
                    }
                    else if (coilWeight <= 2000)
                    {
                        thicknessSizeByWeight = 100;
                    }
                    else
                    {
                        thicknessSizeByWeight = 100;
                    }

                    thicknessSizeByRows = rowsCount <= 11 ? 2 : 2;

                    break;

                case MaterialType.Copper:
                case MaterialType.TinnedCopper:
                    if (finnedLength <= 3000)
                    {
                        thicknessSizeByLength = 2;
                    }
                    else if (finnedLength <= 4000)
                    {
                        thicknessSizeByLength = 2;
                    }
                    else if (finnedLength <= 6000)
                    {
                        thicknessSizeByLength = 2;
                    }
                    else
                    {
                        thicknessSizeByLength = 100;
                    }

                    if (coilWeight <= 300)
                    {
                        thicknessSizeByWeight = 2;
                    }
                    else if (coilWeight <= 500)
                    {
                        thicknessSizeByWeight = 2;
                    }
                    else if (coilWeight <= 1000)
                    {
                        thicknessSizeByWeight = 100;
                    }
                    else if (coilWeight <= 2000)
                    {
                        thicknessSizeByWeight = 100;
                    }
                    else
                    {
                        thicknessSizeByWeight = 100;
                    }

                    thicknessSizeByRows = rowsCount <= 11 ? 2 : 2;

                    break;
            }

            // Math.Max across the three criteria means the strictest band decides, whatever the
            // other two give.
            return Math.Max(thicknessSizeByLength, Math.Max(thicknessSizeByWeight, thicknessSizeByRows));
        }

        /// <summary>
        /// Minimum plate thickness by the same three-criterion maximum as
        /// GetMinimumShouldersThickness. In the steel group the tube material and a stainless frame
        /// can raise the length and weight bands. Frame materials outside the listed cases return
        /// 0.
        /// </summary>
        public static double GetMinimumPlatesThickness(MaterialType tubesMaterial, MaterialType frameMaterial, double coilWeight, double finnedLength, int rowsCount)
        {
            double thicknessSizeByLength = 0;
            double thicknessSizeByWeight = 0;
            double thicknessSizeByRows = 0;

            // CuNi9010 and CuFe2P count as copper tubes here, in addition to plain and tinned
            // copper.
            var copperModel = tubesMaterial == MaterialType.Copper || tubesMaterial == MaterialType.TinnedCopper ||
                              tubesMaterial == MaterialType.CuNi9010 || tubesMaterial == MaterialType.CuFe2P;

            // Depends on the frame material alone, so within the steel group it is true only for
            // SS304L and SS316L frames.
            var stainlessModel = frameMaterial == MaterialType.SS304L || frameMaterial == MaterialType.SS316L;

            switch (frameMaterial)
            {
                case MaterialType.CarbonSteel:
                case MaterialType.SS304L:
                case MaterialType.SS316L:
                case MaterialType.GalvanizedSteel:
                    if (finnedLength <= 3000)
                    {
                        thicknessSizeByLength = copperModel ? (stainlessModel ? 1.5 : 1.5) : 1.5;
                    }
                    else if (finnedLength <= 4000)
                    {
                        thicknessSizeByLength = copperModel ? (stainlessModel ? 2 : 2) : 2;
                    }
                    else if (finnedLength <= 6000)
                    {
                        thicknessSizeByLength = copperModel ? (stainlessModel ? 2.5 : 2) : 2;
                    }
                    else
                    {
                        thicknessSizeByLength = copperModel ? (stainlessModel ? 2.5 : 2) : 2;
                    }

                    if (coilWeight <= 300)
                    {
                        thicknessSizeByWeight = copperModel ? (stainlessModel ? 1.5 : 1.5) : 1.5;
                    }
                    else if (coilWeight <= 500)
                    {
                        thicknessSizeByWeight = copperModel ? (stainlessModel ? 2 : 2) : 2;
                    }
                    else if (coilWeight <= 1000)
                    {
                        thicknessSizeByWeight = copperModel ? (stainlessModel ? 2.5 : 2) : 2;
                    }
                    else if (coilWeight <= 2000)
                    {
                        thicknessSizeByWeight = copperModel ? (stainlessModel ? 3 : 3) : 3;
                    }
                    else
                    {
                        thicknessSizeByWeight = copperModel ? (stainlessModel ? 3 : 3) : 3;
                    }

                    thicknessSizeByRows = rowsCount <= 11 ? 1.5 : 2;                    
                    
                    break;

                case MaterialType.Aluminum:
                case MaterialType.AlMg:
                    if (finnedLength <= 3000)
                    {
                        thicknessSizeByLength = copperModel ? (stainlessModel ? 2 : 2) : 2;
                    }
                    else if (finnedLength <= 4000)
                    {
                        thicknessSizeByLength = copperModel ? (stainlessModel ? 3 : 2) : 2;
                    }
                    else if (finnedLength <= 6000)
                    {
                        thicknessSizeByLength = copperModel ? (stainlessModel ? 3 : 2) : 2;
                    }
                    else
                    {
                        thicknessSizeByLength = copperModel ? (stainlessModel ? 3 : 2) : 2;
                    }

                    if (coilWeight <= 300)
                    {
                        thicknessSizeByWeight = copperModel ? (stainlessModel ? 2 : 2) : 2;
                    }
                    else if (coilWeight <= 500)
                    {
                        thicknessSizeByWeight = copperModel ? (stainlessModel ? 3 : 2) : 2;
                    }
                    else if (coilWeight <= 1000)
                    {
                        thicknessSizeByWeight = copperModel ? (stainlessModel ? 3 : 2 ) : 2;
                    }
                    else if (coilWeight <= 2000)
                    {
                        thicknessSizeByWeight = copperModel ? (stainlessModel ? 100 : 100) : 100;
                    }
                    else
                    {
                        thicknessSizeByWeight = copperModel ? (stainlessModel ? 100 : 100) : 100;
                    }

                    thicknessSizeByRows = rowsCount <= 11 ? 2 : 2;
                    
                    break;

                case MaterialType.Copper:
                case MaterialType.TinnedCopper:
                    if (finnedLength <= 3000)
                    {
                        thicknessSizeByLength = 2;
                    }
                    else if (finnedLength <= 4000)
                    {
                        thicknessSizeByLength = 2;
                    }
                    else if (finnedLength <= 6000)
                    {
                        thicknessSizeByLength = 2;
                    }
                    else
                    {
                        thicknessSizeByLength = 100;
                    }

                    if (coilWeight <= 300)
                    {
                        thicknessSizeByWeight = 2;
                    }
                    else if (coilWeight <= 500)
                    {
                        thicknessSizeByWeight = 2;
                    }
                    else if (coilWeight <= 1000)
                    {
                        thicknessSizeByWeight = 100;
                    }
                    else if (coilWeight <= 2000)
                    {
                        thicknessSizeByWeight = 100;
                    }
                    else
                    {
                        thicknessSizeByWeight = 100;
                    }

                    thicknessSizeByRows = rowsCount <= 11 ? 2 : 2;

                    break;
            }

            // Example: SS316L frame with copper tubes, length 5000 (2.5), weight 1500 (3) and 8
            // rows (1.5) gives 3.
            return Math.Max(thicknessSizeByLength, Math.Max(thicknessSizeByWeight, thicknessSizeByRows));
        }

        /// <summary>
        /// Fixed minimum thickness per cover box type: 1.5 when sealed, 3 for welded aluminium or
        /// AlMg, and 2.5 for welded other materials. Any other type returns 0.
        /// </summary>
        public static double GetMinimumCoverBoxesThickness(CoverBoxType coverBoxType, MaterialType coverBoxMaterialType)
        {
            if (coverBoxType == CoverBoxType.AirtightSealed)
            {
                return 1.5;
            }

            if (coverBoxType == CoverBoxType.AirtightWelded)
            {
                if (coverBoxMaterialType == MaterialType.AlMg ||
                    coverBoxMaterialType == MaterialType.Aluminum)
                {
                    return 3;
                }

                return 2.5;
            }

            // If something new has been added, review this method logic or create a new one.
            return 0;
        }

        /// <summary>
        /// Number of stacked sections. Condenser and Mono groups use the larger of inlet and outlet
        /// counts. Torch-brazed leg-header joints group independent circuits three per column.
        /// Every other joint technology gives one section per independent circuit, which can be 0
        /// if that count is 0.
        /// </summary>
        public static int GetStackedSectionsCount(HeatExchangerGroup heGroup, JointTechnology legHeaderjointTech,
                                                  int independentCircuitsCount, int inletsCount, int outletsCount)
        {
            var stackedSecciones = 1;

            // This exits before the joint technology is examined, so it does not matter for these
            // groups.
            if (heGroup == HeatExchangerGroup.Cond ||
                heGroup == HeatExchangerGroup.Mono)
            {
                return Math.Max(inletsCount, outletsCount);
            }

            // With torch brazing and 3 or fewer circuits, the result stays at the initial value of
            // 1.
            if (legHeaderjointTech == JointTechnology.TorchBrazing)
            {
                //If we have more than 3 circuits, we have to divide in tow columns of independent circuits (example, 5 circ ind= 2 columns of 3 circuits).
                //Extra space may be needed.  If there are 3 or less. There is no problem
                if (independentCircuitsCount > 3)
                {
                    // A manual ceiling of count / 3. For example, 6 gives exactly 2 and 7 gives
                    // 2.33, truncated to 2 and then raised to 3.
                    var independentCircuitsMean = independentCircuitsCount / 3.0;
                    var independentCircuitsIntegerMean = (int)(independentCircuitsMean);
                    if (independentCircuitsMean == independentCircuitsIntegerMean)
                    {
                        stackedSecciones = independentCircuitsIntegerMean;
                    }
                    else
                    {
                        stackedSecciones = independentCircuitsIntegerMean + 1;
                    }
                }
            }
            else
            {
                // Non-torch-brazed joints stack every independent circuit separately.
                stackedSecciones = independentCircuitsCount;
            }

            return stackedSecciones;
        }

        /// <summary>
        /// Returns the left and right shoulder/folder lengths as a pair. Inclined packs use length-
        /// and pipe-based formulas. Other packs pick a fixed size from finned length and weight
        /// bands checked in order. A drip tray adds 30 to the right side only. GetTubesNumber
        /// subtracts both values from the overall height.
        /// </summary>
        public static (double leftCoverBoxIntraxis, double rightCoverBoxIntraxis) GetShouldersFoldersLength(double finnedLength, double weight, DripTrayType dripTrayType, 
                                                                                                            bool isInclinedPack, double returingPipeOD)
        {
            double leftCoverBoxIntraxis;
            double rightCoverBoxIntraxis;

            // Example: finned length 3000 gives 0.02 × 3000 / 5 = 12, so 30 + 60 = 90 on the left.
            // Math.Round here uses the default to-even rounding, so a quotient of 12.5 gives 12.
            if (isInclinedPack)
            {
                // Se Calcula: Inclinado de tanular: (30 + (round(2% * Largo de aletas / 5) * 5))
                // Inclinado de recogidas: (15 + (round(Diametro recogida / 5) * 5))
                leftCoverBoxIntraxis   = 30 + Math.Round((0.02 * finnedLength) / 5) * 5;
                // Example: returning pipe OD 42 gives 8.4, rounded to 8, then 15 + 40 = 55.
                rightCoverBoxIntraxis = 15 + Math.Round(returingPipeOD / 5) * 5;
            }
            else if (finnedLength <= 1500 && weight <= 100)
            {
                // Requires both limits. A 1200-long, 150 weight coil skips this band and lands in
                // the next one at 20.
                leftCoverBoxIntraxis = rightCoverBoxIntraxis = 15;
            }
            else if (finnedLength <= 2500 && weight <= 300)
            {
                // Weight is checked only in this band and the one above. From here on, finned
                // length alone decides.
                leftCoverBoxIntraxis = rightCoverBoxIntraxis = DEFAULT_ITEMS_SPACE_FOR_DEPTH;
            }
            else if (finnedLength <= 5000)
            {
                // Any length from 2500 to 5000 lands here, and so does a shorter coil that is too
                // heavy for the two bands above.
                leftCoverBoxIntraxis = rightCoverBoxIntraxis = 40;
            }
            else if (finnedLength <= 6000)
            {
                // Gives 50 through the capillary constant, which is used here only for its value.
                leftCoverBoxIntraxis = rightCoverBoxIntraxis = MAX_CAPILLARS_PROCESSING_EXTRA_SIZE;
            }
            else
            {
                // Beyond 6000 the length is 60 through the cover-box depth constant.
                leftCoverBoxIntraxis = rightCoverBoxIntraxis = DEFAULT_CALC_COVER_BOXES_EXTRA_SIZE;
            }

            // The tray allowance is added after band selection, so it also applies on top of the
            // inclined-pack right value.
            if (dripTrayType != DripTrayType.NONE)
            {
                rightCoverBoxIntraxis += 30;
            }

            return (leftCoverBoxIntraxis, rightCoverBoxIntraxis);
        }

        /// <summary>
        /// Four per vertical support plus four for each of the two frame ends. For example, 2
        /// supports give 16.
        /// </summary>
        public static int GetCornerStiffenersCount(int verticalSupportsCount)
        {
            return 4 * (verticalSupportsCount + 2); //we add the corners
        }

        /// <summary>
        /// Tubes that fit in the height left after both shoulder lengths from
        /// GetShouldersFoldersLength. The optional inclined-pack arguments are passed through to
        /// that method.
        /// </summary>
        public static int GetTubesNumber(double overallHeight, double finnedLength,
                                         double tubePitch, double weight, DripTrayType dripTrayType, bool isInclinedPack = false, double returingPipeOD = 0)
        {
            var (leftCoverBoxIntraxis, rightCoverBoxIntraxis) = GetShouldersFoldersLength(finnedLength, weight, dripTrayType, isInclinedPack, returingPipeOD);
            // Example: height 1000, finned length 2000, weight 200, no tray gives shoulders 20 +
            // 20, then 960 / 50 = 19.2, floored to 19. The 0.0001 keeps a quotient that should be
            // whole, such as 18.99999, from losing a tube.
            return (int)Math.Floor((overallHeight - (leftCoverBoxIntraxis + rightCoverBoxIntraxis)) / tubePitch + 0.0001);
        }

        /// <summary>
        /// Header space for the end allowance. A single circuit takes the height alone without the
        /// OD. Otherwise it is OD plus height, and a high-efficiency circuitation raises it to at
        /// least 160. Example: OD 42 and height 60 give 102, or 160 with high efficiency.
        /// </summary>
        public static double GetTotalHeaderHeightSize(double maxHeaderOD, double headersHeight, bool isHighEffCirc, bool isSingleCircuit)
        {
            if (isSingleCircuit)
            {
                return headersHeight;
            }

            var stdHighEffCircuitationHE = isHighEffCirc ? 160 : 0;
            return Math.Max(maxHeaderOD + headersHeight, stdHighEffCircuitationHE);
        }

        /// <summary>
        /// Distributor space from capillary width band, distributor height, bends and 30. Either
        /// input at 0 gives 0. Example: capillary OD 5 (width 30), height 60, bends 50 gives 60 +
        /// 30 + 50 + 30 = 170.
        /// </summary>
        public static double GetTotalDistributorSize(double capillarsOD, double distribsHeight, double bendsHeight)
        {
            if (capillarsOD == 0 || distribsHeight == 0)
            {
                return 0;
            }

            //With distributed manifold inlet/outlet, the space required between both is the distributors themselves + standard inside empty space + bends that handle superheat
            var distributorCapilarWidth = capillarsOD <= 5 ? 30 : capillarsOD <= 6 ? 35 : 40;
            return distribsHeight + distributorCapilarWidth + bendsHeight + 30;
        }

        /// <summary>
        /// Distributor space as twice the distributor OD plus bends height, with OD 0 giving 0.
        /// GetQuoteD uses this version. Example: OD 30 and bends 50 give 110.
        /// </summary>
        public static double GetTotalDistributorSizeNEW(double distribsOD, double bendsHeight)
        {
            if (distribsOD == 0)
            {
                return 0;
            }

            return 2 * distribsOD + bendsHeight;
        }

        /// <summary>
        /// Per-end transversal size: the larger of header and distributor space, plus the cover
        /// allowance, rounded up to a multiple of 5 by Utils.CeilingToMultiple. Example: header
        /// 102, distributor 110, cover plate 10 gives 120. With high efficiency it becomes 160 + 10
        /// = 170.
        /// </summary>
        public static double GetQuoteD(double maxHeaderOD, double maxDistribOD, 
                                       double headersHeight, double bendsHeight, 
                                       bool hasCoverPlate, bool hasCoverBoxes, 
                                       bool hasTray, bool isHighEffCirc, bool isSingleCircuit)
        {
            var extraCoversSize = GetExtraCoversSize(hasCoverPlate,hasCoverBoxes, hasTray);

            var headerHeightSize = GetTotalHeaderHeightSize(maxHeaderOD, headersHeight, isHighEffCirc, isSingleCircuit);
            var distributorHeightSize = GetTotalDistributorSizeNEW(maxDistribOD, bendsHeight);

            return Utils.CeilingToMultiple(Math.Max(headerHeightSize, distributorHeightSize) + extraCoversSize, 5);
        }

        /// <summary>
        /// Header height with the cover allowance but without adding any OD, as opposed to
        /// GetTotalHeaderHeightSize.
        /// </summary>
        public static double GetHeaderHeightSizeWithoutOD(double stdHeadersHeight, bool hasCoverPlate, bool hasCoverBoxes, bool hasTray)
        {
            return stdHeadersHeight + GetExtraCoversSize(hasCoverPlate, hasCoverBoxes, hasTray);
        }

        /// <summary>
        /// With the current constants the result is 0 when nothing is fitted and 10 for any
        /// combination of plates, tray and cover boxes.
        /// </summary>
        public static double GetExtraCoversSize(bool hasCoverPlates, bool hasCoverBoxes, bool hasTray)
        {
            // Both the cover plates and the trays add the same extra height, but we don't want to sum them. We want to maximize them.
            var coverPlatesSize = (hasCoverPlates || hasTray) ? DEFAULT_COVER_PLATE_EXTRA_SIZE : 0;
            var coverBoxesSize = hasCoverBoxes ? DEFAULT_COVER_BOXES_EXTRA_SIZE : 0;
            return Math.Max(coverPlatesSize, coverBoxesSize);
        }

        /// <summary>
        /// Thresholds are inclusive lower bounds: 2400 and above gives 2, 1800 up to 2400 gives 1,
        /// and below that none.
        /// </summary>
        public static int GetHorizontalSupportsOrTraysCount(double finnedHeight)
        {
            if (finnedHeight >= 2400)
            {
                return 2;
            }
            else if (finnedHeight >= 1800)
            {
                return 1;
            }

            return 0;
        }

        /// <summary>
        /// Intermediate vertical supports along the finned length. Bare tubes, geometry P25 and row
        /// count choose a threshold and a spacing. Floating frames ignore both and use one per
        /// metre minus one, rounded up. Lengths not above the threshold get none.
        /// </summary>
        public static int GetVerticalSupportsCount(double finnedLength, int rowsCount, bool hasBareTubes, bool isFrameFloating, GeometryType geomType)
        {
            double noExtraSupportFrom;
            double supportFreq;

            // Bare tubes take precedence over geometry and row count.
            if (hasBareTubes)
            {
                noExtraSupportFrom = 500;
                supportFreq = 500;
            }
            else if (geomType == GeometryType.P25)
            {
                // Supports are added each 1mt on 1 row models, 1.5mt on 2 or 3 rows
                if (rowsCount > 1)
                {
                    noExtraSupportFrom = 1500;
                    supportFreq = 1000;
                }
                else
                {
                    noExtraSupportFrom = 800;
                    supportFreq = 800;
                }
            }
            else
            {
                // Supports are added each 1.5mt on 1 row models, 2mt on 2 or 3 rows
                if (rowsCount > 1)
                {
                    noExtraSupportFrom = 2000;
                    supportFreq = 1500;
                }
                else
                {
                    noExtraSupportFrom = 1500;
                    supportFreq = 1000;
                }
            }

            // Floating frames return before the threshold check, so even short lengths go through
            // this formula.
            if (isFrameFloating)
            {
                var neededSupports = finnedLength / 1000 - 1; // 2 supports are at the left and right. We subtract 1 to quantity.

                return (int)Math.Ceiling(neededSupports);
            }

            // The threshold is strict, so a length exactly equal to it gets no support.
            if (finnedLength > noExtraSupportFrom)
            {
                var countByMeasureUnit = (int)Math.Round(finnedLength / supportFreq, MidpointRounding.AwayFromZero); // returns "8,5" --> 8
                // Combined with the away-from-zero rounding above, this yields the floor of length
                // / spacing. For example, 2400 / 1500 = 1.6 rounds to 2, the difference is
                // negative, so the result is 1. 3000 / 1500 gives exactly 2.
                var verticalSupCnt = finnedLength / supportFreq - countByMeasureUnit >= 0 ? countByMeasureUnit : countByMeasureUnit - 1;

                return verticalSupCnt;
            }

            return 0;
        }

        /// <summary>
        /// Headers interaxis will depend on the rows pitch, the circuits quantity and also if it is High Efficiency Circuitation (HEC)
        /// </summary>
        private static double GetHeadersXInteraxis(bool getMinimum, int rowsCount, double rowsPitch, int tubesPerRowCount, int circuitsCount,
            double inletHeaderOuterDiameter, double outletHeaderOuterDiameter, int interlacedCircuitsCount = 1, bool isVerticalAirFlow = false,
            bool isHighEfficiencyCircuitation = false, int fedLinesCount = 0)
        {
            double headersLine;

            // Clearance needed between the two header centres: half of each OD plus 10. ODs 42 and
            // 35 give 48.5.
            var diametersIntraxis = 0.5 * (inletHeaderOuterDiameter + outletHeaderOuterDiameter) + 10;
            var biggestHeaderOd = Math.Max(inletHeaderOuterDiameter, outletHeaderOuterDiameter);
            // With no explicit feed-line count it is circuits over tubes per row, rounded up. For
            // example, 30 circuits on 20 tubes per row gives 2.
            var wantedFedLines = fedLinesCount == 0 ? (int)Math.Ceiling((double)circuitsCount / tubesPerRowCount) : fedLinesCount;

            // The code is not yet prepared to handle this case.
            if (interlacedCircuitsCount > 1)
            {
                // Returns -1 for any interlaced count above 1, before any geometry is considered.
                return -1;
            }

            // A single circuit depends only on row count, pitch and air-flow orientation.
            // getMinimum and the ODs play no part here.
            if (circuitsCount == 1)
            {
                if (rowsCount == 1)
                {
                    return 0;
                }
                else if (isVerticalAirFlow || (rowsCount % 2) == 0)
                {
                    // Even row counts, or vertical air flow, span all rows. For example, 4 rows at
                    // 25 give 75.
                    return (rowsCount - 1) * rowsPitch;
                }
                else
                {
                    // Odd row counts without vertical flow span one row fewer. For example, 3 rows
                    // at 25 give 25.
                    return (rowsCount - 2) * rowsPitch;
                }
            }
            else
            {
                // Vertical flow or high efficiency uses the full row span when it clears the
                // largest OD plus 10, and otherwise uses that clearance itself.
                if ((isVerticalAirFlow || isHighEfficiencyCircuitation) && (((rowsCount - 1) * rowsPitch) >= (biggestHeaderOd + 10)))
                {
                    return (rowsCount - 1) * rowsPitch;
                }
                else if (isVerticalAirFlow || isHighEfficiencyCircuitation)
                {
                    return biggestHeaderOd + 10;
                }
                else
                {
                    // Candidates pair a span of (rowsCount − i) rows with a feed line of 0.5 × (i
                    // + 1), from 1 up to 3. A candidate is kept only when its span clears
                    // diametersIntraxis. The tuple's right member holds the line, not a distance.
                    var possibleHeaderInteraxis = new List<(double left, double right)>();
                    for (var i = 1; i < rowsCount; i++)
                    {
                        if ((rowsCount - i) * rowsPitch >= diametersIntraxis && (0.5 * (i + 1)) <= 3)
                        {
                            possibleHeaderInteraxis.Add(((rowsCount - i) * rowsPitch, 0.5 * (i + 1)));
                        }
                    }

                    if (possibleHeaderInteraxis.Count != 0 && possibleHeaderInteraxis.Last().right < 3)
                    {
                        possibleHeaderInteraxis.Add((diametersIntraxis, -1));
                    }

                    double minLine;
                    double maxLine;

                    // More feed lines raise the minimum line. The maximum line is always 3.
                    if (wantedFedLines == 1)
                    {
                        minLine = 1.5;
                        maxLine = 3;
                    }
                    else if (wantedFedLines == 2 || wantedFedLines == 3)
                    {
                        minLine = 2;
                        maxLine = 3;
                    }
                    else
                    {
                        minLine = 2.5;
                        maxLine = 3;
                    }

                    if (possibleHeaderInteraxis.Count != 0)
                    {
                        headersLine = getMinimum ? minLine : maxLine;

                        // List.Find returns a default (0, 0) tuple when nothing matches, and the
                        // next line detects that. Spans are at least diametersIntraxis and so are
                        // never 0.
                        var chosenInteraxis = possibleHeaderInteraxis.Find(v => v.right == headersLine);
                        chosenInteraxis = chosenInteraxis.left == 0 && chosenInteraxis.right == 0 ? possibleHeaderInteraxis.Last() : chosenInteraxis;
                        return chosenInteraxis.left;
                    }
                    else
                    {
                        // With no candidates, which always happens for a single row, the bare
                        // clearance between the header centres is returned.
                        return diametersIntraxis;
                    }
                }
            }
        }
    }
}
