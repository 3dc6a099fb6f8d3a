/*
 * Holds the fin choice for a set of tubes (stock fin, pitch, norm, and flags for bare tubes,
 * continuous fins and automatic pitch) and derives fin count, surfaces, weights and cost from it.
 * Instances are built directly, read from a data reader row resolved against a data provider, or
 * copied. The surface, weight and cost figures start from GetFinsCount: the net surface scales it,
 * exchange surface and theoretical weight scale the net surface, and cost scales the gross weight.
 * Bare tubes bring these figures to zero.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AlvaNix;
using System.Data;
using System.Xml.Serialization;

namespace QuareTro {
	[Serializable]
	public class FinsData : ObservableObject {
		private StockFin fin;
		private ProductNorm norm;
		private double finPitch;
		private bool hasBareTubes;
		private bool isContinuousFin;
		private bool isAutoFinsPitch;

		public double FinPitch { get => finPitch; set => SetField(ref finPitch, value); }
		public bool IsAutoFinsPitch { get => isAutoFinsPitch; set => SetField(ref isAutoFinsPitch, value); }
		public bool HasBareTubes {
			get => hasBareTubes; set {
				SetField(ref hasBareTubes, value);
				// Clearing happens only when switching to bare tubes; setting false restores
				// nothing, and IsAutoFinsPitch is left untouched.
				if(value) {
					Norm = null;
					Fin = null;
					FinPitch = 0;
					IsContinuousFin = false;
				}
			}
		}
		public bool IsContinuousFin { get => isContinuousFin; set => SetField(ref isContinuousFin, value); }
		public StockFin Fin { get => fin; set => SetField(ref fin, value); }
		public ProductNorm Norm { get => norm; set => SetField(ref norm, value); }

		public FinsData(StockFin fin, double finPitch, ProductNorm norm) {
			Fin = fin;
			FinPitch = finPitch;
			Norm = norm;
			// Assigned false last, so the fin, pitch and norm just set are kept.
			HasBareTubes = false;
			IsContinuousFin = false;
			IsAutoFinsPitch = false;
		}
		public FinsData(IDataProvider dataProvider, IDataReader heReader) {
			// A null IdFinNorm gives a null Norm; fin columns are read only for rows without bare
			// tubes, otherwise those fields keep their defaults.
			var idFinNormNull = heReader["IdFinNorm"].ConvertTo<int?>();
			HasBareTubes = heReader["HasBareTubes"].ConvertTo<bool>();
			if(!HasBareTubes) {
				Fin = dataProvider.Fins[heReader["FinStockCode"].ConvertTo<string>()];
				FinPitch = heReader["FinPitch"].ConvertTo<double>();
				Norm = idFinNormNull is null ? null : dataProvider.ProductNorms[idFinNormNull.Value];
				IsContinuousFin = heReader["IsContinuousFin"].ConvertTo<bool>();
				IsAutoFinsPitch = heReader["IsAutoFinsPitch"].ConvertTo<bool>();
			}
		}
		public FinsData(FinsData other) {
			Fin = other.Fin;
			FinPitch = other.FinPitch;
			Norm = other.Norm;
			// Copied after Fin, pitch and norm, so a bare-tube source goes through the setter and
			// ends with them cleared.
			HasBareTubes = other.HasBareTubes;
			IsContinuousFin = other.IsContinuousFin;
			IsAutoFinsPitch = other.IsAutoFinsPitch;
		}
		public IEnumerable<StockItem> GetStockItems() {
			if(!HasBareTubes) {
				yield return Fin;
			}
		}
		public IEnumerable<(StockItem, StockItem)> ReplaceExpiredStockItems(DateTime prjDate) {
			if(!HasBareTubes) {
				// The iterator is lazy: Fin becomes its replacement only when enumeration resumes
				// after the yielded pair, so callers must enumerate the result for the swap to
				// happen. Each call follows one replacement step.
				if(Fin.IsDeprecated && Fin.DeprecationDate <= prjDate && Fin.Replacement != null) {
					yield return (Fin, Fin.Replacement);
					Fin = (StockFin)Fin.Replacement;
				}
			}
		}
		public override string ToString() => $"{Fin} {(IsContinuousFin ? "Continuous" : "")} Pitch: {FinPitch}mm Norm:{Norm}";
		/// <summary>
		/// Pitch goes through Utils.AreSimilar instead of exact comparison; the other five fields
		/// are compared together as one tuple.
		/// </summary>
		public override bool Equals(object obj) => obj is FinsData other ? ReferenceEquals(this, other) || (
			Utils.AreSimilar(FinPitch, other.FinPitch)
			&& (Fin, Norm, HasBareTubes, IsContinuousFin, IsAutoFinsPitch).Equals((other.Fin, other.Norm, other.HasBareTubes, other.IsContinuousFin, other.IsAutoFinsPitch))
		) : false;
		/// <summary>
		/// A constant hash agrees with Equals whatever pitches it treats as similar, but puts every
		/// instance in the same bucket.
		/// </summary>
		public override int GetHashCode() => 0;
		public int GetFinsCount(double finnedLength) {
			if(!HasBareTubes && Fin != null) {
				// Length over pitch, rounded: 1000 over 2.1 is 476.19, giving 476 fins.
				return (int)Math.Round(finnedLength / (FinPitch));
			} else {
				return 0;
			}
		}
		public double GetNetSurface(Geometry geometry, Dimension finnedDimensions) {
			if(!HasBareTubes && Fin != null) {
				var numberOfTubesOnFaceHeight = geometry.GetTubesPerRow(finnedDimensions.Height);
				var numberOfRows = geometry.GetRows(finnedDimensions.Depth);
				// One hole per tube crossing the fin: 10 tubes per row and 2 rows give 20 holes.
				var confettiCoincidingTubesPerCore = numberOfTubesOnFaceHeight * numberOfRows;

				var confettiArea = Math.Pow(geometry.ConfettiODForFins / 2.0, 2) * Math.PI;

				var confettiCoincidingArea = confettiArea * confettiCoincidingTubesPerCore;
				// With AreaC 40000 and 20 holes of diameter 10 (78.54 each), one fin keeps
				// 38429.2; this is multiplied by the fin count and divided by 1,000,000.
				var totalSurface = (finnedDimensions.AreaC - confettiCoincidingArea) * GetFinsCount(finnedDimensions.Length) / 1000000;
				return totalSurface;
			} else {
				return 0.0;
			}
		}

		public double GetExchangeSurface(Geometry geometry, Dimension finnedDimensions) {
			return 2 * GetNetSurface(geometry, finnedDimensions);
		}

		// Funzione per calcolare il peso teorico delle alette. Serve per le schede.
		public double GetWeight(Geometry geometry, Dimension finnedDimensions) {
			if(!HasBareTubes && Fin != null) {
				// Uses the net surface, with tube holes removed, unlike GetGrossWeight.
				return GetNetSurface(geometry, finnedDimensions) * Fin.Thickness * Fin.Material.Density / 1000.0;
			} else {
				return 0.0;
			}
		}

		// Funzione per calcolare il peso reale delle alette. Serve per i costi.
		public double GetGrossWeight(Dimension finnedDimensions, Geometry geometry) {
			if(!HasBareTubes) {
				var numFins = GetFinsCount(finnedDimensions.Length);
				// Uses the full AreaC with no holes removed, then adds Fin.Waste as a fraction of
				// that weight. Its parameter order is the reverse of GetWeight.
				var finsArea = finnedDimensions.AreaC * Fin.Thickness * numFins / 1000000.0;
				var weight = Fin.Material.Density / 1000.0 * finsArea;
				var wasteWeight = weight * Fin.Waste;
				if(IsContinuousFin) {
					// numero di finestrelle per riga
					int finsPerRow = (int)(fin.Width / geometry.RowPitch);
					int rows = geometry.GetRows(finnedDimensions.Depth);
					// Width 100 and RowPitch 25 give 4 per row; with 3 rows, 4 % 3 is 1, so Width
					// modulo Depth is added as waste across every fin.
					if((finsPerRow % rows) != 0) {
						var wastedWidth = Math.Max(0, fin.Width % finnedDimensions.Depth);
						wasteWeight += Fin.Material.Density / 1000.0 * numFins * wastedWidth * finnedDimensions.Height / 1000000 * Fin.Thickness;
					}
				}
				return weight + wasteWeight;
			} else {
				return 0.0;
			}
		}

		public decimal GetCost(Dimension finnedDimensions, Geometry geometry) {
			if(!HasBareTubes) {
				return (decimal)GetGrossWeight(finnedDimensions, geometry) * Fin.Cost.Value;
			} else {
				return 0.0M;
			}
		}


	}
}
