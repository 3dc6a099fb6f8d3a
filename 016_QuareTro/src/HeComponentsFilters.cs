using AlvaNix;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QuareTro
{
    /// <summary>
    /// Contiene variie estensioni di IEnumerable per filtrare liste di pezzi di magazzino. I parametri di filtro sono quasi tutti Nullable, ma
    /// per ognuno di essi va testato che i metodi non vengano invocati con nullo.
    /// </summary>
    public static class HeComponentsFilters
    {

        #region AlvaNix ojbects

        /// <summary>
        /// Filtra una lista in base a diversi parametri. Date le leggi governanti in input restituisce sempre al massimo 2 categorie (I e II)
        /// </summary>
        /// <param name="source">La lista di origine</param>
        /// <param name="governingLaws">Le leggi governanti di riferimento. Se null non applica il filtro</param>
        /// <returns>Lista di PedCategory</returns>
        public static IEnumerable<PedCategory> FilterBy(this IEnumerable<PedCategory> source, GoverningLaws? governingLaws, DesignCode? designCode = null, HeatExchangerType heType = null)
        {
            // When governingLaws is given, the incoming list is replaced by the constant table for
            // that law, so the caller's source is ignored. The two design-code restrictions below
            // then apply to the table.
            source = governingLaws == null ? source : Consts.PED_CATEGORIES_BY_GOVERNING_LAW[governingLaws.Value];
            // For ASME and API_661 only categories up to II are kept. A null designCode never
            // matches either value, so both lines leave the list as it is.
            source = designCode != DesignCode.ASME ? source : source.Where(v => v <= PedCategory.II);
            source = designCode != DesignCode.API_661 ? source : source.Where(v => v <= PedCategory.II);


            return source;
        }

        /// <summary>
        /// Filtra una lista di vettori interni in base al gruppo di scambiatore e al suo codice. Se il codice è SteamRadiator restituisce
        /// solo i vettori vapore.
        /// </summary>
        /// <param name="source">La lista di origine</param>
        /// <param name="heGroup">Il gruppo di scambiatore. Se null non applica il filtro</param>
        /// <param name="heCode">Il codice di scambiatore. Se null non applica il filtro</param>
        /// <returns>Lista di InternalVector</returns>
        public static IEnumerable<InternalVector> FilterBy(this IEnumerable<InternalVector> source, HeatExchangerGroup? heGroup = null, HeatExchangerCode? heCode = null)
        {
            // A null group, or any group not listed, falls through with no filtering, and heCode
            // is then ignored.
            switch (heGroup)
            {
                case HeatExchangerGroup.MonoPhase:
                    source = source.Where(v => v.IsMonoPhase);
                    break;
                case HeatExchangerGroup.Heater:
                    source = source.Where(v => !v.IsMonoPhase && v.Sign != "Steam");
                    break;
                case HeatExchangerGroup.AirCooled:
                    // Only AirCooled looks at heCode. SteamRadiator keeps only the "Steam"
                    // vectors; any other code keeps the non-monophase, non-steam ones.
                    source = heCode == HeatExchangerCode.SteamRadiator ?
                    source.Where(v => v.Sign == "Steam") :
                    source.Where(v => !v.IsMonoPhase && v.Sign != "Steam");
                    break;
                case HeatExchangerGroup.Recovery:
                    source = source.Where(v => !v.IsMonoPhase && v.Sign != "Steam");
                    break;
            }

            return source;
        }

        /// <summary>
        /// Filtra la lista TestingMethod in base al gruppo di scambiatore e alla pressione di progetto. Le regole sono quelle definite nel documento DBM-ASS-06-1528
        /// </summary>
        /// <param name="source">La lista di partenza</param>
        /// <param name="heGroup">Il gruppo di scambiatore</param>
        /// <param name="testingPressure">La pressione di test</param>
        /// <returns> Restituisce la lista completa o filtrata</returns>
        public static IEnumerable<TestingMethod> FilterBy(this IEnumerable<TestingMethod> source, HeatExchangerGroup heGroup, double testingPressure)
        {
            // Thresholds are cumulative. At 29 or below nothing is removed here. Above 29 NONE
            // goes; above 50 GENERIC_INDUSTRIAL also goes. Example: 40 removes only NONE, while 60
            // removes NONE and GENERIC_INDUSTRIAL.
            source = testingPressure <= 29 ? source : source.Where(v => v != TestingMethod.NONE);
            source = testingPressure <= 50 ? source : source.Where(v => v != TestingMethod.GENERIC_INDUSTRIAL);
            // NONE_OR_GENERIC is removed only for Heater, AirCooled and Recovery groups, and only
            // while the pressure is 50 or less. Other groups, or pressures above 50, keep the list
            // unchanged at this step.
            source = heGroup != HeatExchangerGroup.Heater && heGroup != HeatExchangerGroup.AirCooled && heGroup != HeatExchangerGroup.Recovery ||
                    testingPressure > 50 ? source : source.Where(v => v != TestingMethod.NONE_OR_GENERIC);

            return source;
        }

        /// <summary>
        /// Filtra la lista in base ai materiali dei collettori e dell'intelaiatura
        /// </summary>
        /// <param name="source">Lista di origini</param>
        /// <param name="tubesMaterialGroup">Gruppo di materiali collettori</param>
        /// <param name="frameMaterialGroup">Gruppo di materiali intelaiatura</param>
        /// <returns>Lista di PicklingTypes</returns>
        public static IEnumerable<PicklingTypes> FilterBy(this IEnumerable<PicklingTypes> source, MaterialGroupType? tubesMaterialGroup = null, MaterialGroupType? frameMaterialGroup = null, bool? isFullStainlessSteel = null)
        {
            // Any non-stainless tube group discards the source and yields only None. The later
            // frame and full-stainless filters then act on that single value, and None passes both
            // of them.
            source = tubesMaterialGroup == null || tubesMaterialGroup == MaterialGroupType.StainlessSteel ? source :
            Enumerable.Empty<PicklingTypes>().Append(PicklingTypes.None);


            // A non-stainless frame leaves only TIG_Full_Restoration and None from whatever the
            // previous step produced.
            source = frameMaterialGroup == null || frameMaterialGroup == MaterialGroupType.StainlessSteel ? source :
                    source.Where(v => v == PicklingTypes.TIG_Full_Restoration || v == PicklingTypes.None);


            // Only an explicit false removes types carrying the FullPickling flag. Null or true
            // keeps them.
            source = isFullStainlessSteel == null || isFullStainlessSteel.Value ? source :
                    source.Where(v => !v.HasFlag(PicklingTypes.FullPickling));

            return source;
        }


        /// <summary>
        /// Filtra la lista EVectors in base al parametro "IsFlueGas" o in alternativa alla pedApplication
        /// </summary>
        /// <param name="source">La lista di origine</param>
        /// <param name="isGroupByFlueGas">Indica se il gruppo di scambiatori è Recupero</param>
        /// <param name="pedApplication">La tipologia di certificazione PED. Se null non applica il filtro</param>
        /// <param name="isFlueGas">Indica se il Vector è un fumo. Se null non applica il filtro</param>
        /// <returns>Lista di ExternalVector</returns>
        public static IEnumerable<ExternalVector> FilterBy(this IEnumerable<ExternalVector> source, bool isGroupByFlueGas, PedApplication? pedApplication = null, bool? isFlueGas = null)
        {
            // In a flue-gas-grouped exchanger, flue-gas vectors are excluded except
            // NoFluxOrMachineInside, which stays even if it is flagged as flue gas.
            source = !isGroupByFlueGas ? source : source.Where(v => !v.IsFlueGas || v.Id == ExternalVectorCode.NoFluxOrMachineInside);
            // A GAS PED application removes every flue-gas vector, including NoFluxOrMachineInside
            // kept by the previous line.
            source = pedApplication != PedApplication.GAS ? source : source.Where(v => !v.IsFlueGas);
            source = isFlueGas == null ? source : source.Where(v => v.IsFlueGas == isFlueGas);

            return source;
        }


        /// <summary>
        /// Filtra la lista di WorkingPosition in base al provenienti dagli argomenti passati 
        /// </summary>
        /// <param name="source">Lista di origine</param>
        /// <param name="heatExchangerGroup">Il gruppo di scambiatore</param>
        /// <param name="heatExchangerCode">Il codice dello scambiatore</param>
        /// <param name="isTopInlet">Indica se l'ingresso è VT di default. Se null non applica il filtro</param>
        /// <param name="isCounterFlow">Indica se l'ingresso è VT di default. Se null non applica il filtro</param>
        /// <param name="workingPositionType">Il tipo di posizione di lavoro. Se null non applica il filtro</param>
        /// <param name="hasInlets">Indica un posizione di lavoro che contiene gli ingressi/uscite. Se null non applica il filtro</param>
        /// <param name="headersOrientation">L'orientamento dei collettori. Se null non applica il filtro</param>
        /// <param name="isForThermodynamics">Indica se una posizione di lavoro è per scambiatori sottoposti a verifica termodinamica</param>
        public static IEnumerable<WorkingPosition> FilterBy(this IEnumerable<WorkingPosition> source, HeatExchangerGroup? heatExchangerGroup = null, HeatExchangerCode? heatExchangerCode = null, bool? isTopInlet = null,
                                                                                                    bool? isCounterFlow = null, WorkingPositionType? workingPositionType = null, bool? hasInlets = null,
                                                                                                    WpHeadersOrientation? headersOrientation = null, bool? isForThermodynamics = null)
        {
            source = isTopInlet == null ? source : source.Where(v => v.IsTopInlet == isTopInlet);
            source = isCounterFlow == null ? source : source.Where(v => v.IsCounterflow == isCounterFlow);
            source = isForThermodynamics == null ? source : source.Where(v => v.IsForThermodynamics == isForThermodynamics);
            source = workingPositionType == null ? source : source.Where(v => v.Type == workingPositionType);
            source = headersOrientation == null ? source : source.Where(v => v.HeadersOrientation == headersOrientation);


            // A null heatExchangerCode takes this branch, so the generic rules apply whenever the
            // code is not explicitly SteamExchanger.
            if (heatExchangerCode != HeatExchangerCode.SteamExchanger)
            {
                // Outside steam exchangers, positions without an applicable header orientation are
                // never offered.
                source = source.Where(v => v.HeadersOrientation != WpHeadersOrientation.NotApplicable);

                source = heatExchangerGroup == null ? source : source.Where(v => v.HeatExchangerGroup == heatExchangerGroup);

                // Only an explicit hasInlets == false on a Recovery exchanger restricts the result
                // to positions that are not top inlet. Null or true leaves it unchanged.
                source = hasInlets != false || heatExchangerGroup != HeatExchangerGroup.Recovery ? source : source.Where(v => !v.IsTopInlet);

                if (heatExchangerCode == HeatExchangerCode.SteamHeater)
                {
                    source = source.Where(v => v.HeadersOrientation != WpHeadersOrientation.SplitOnBackend &&
                                               v.HeadersOrientation != WpHeadersOrientation.SplitOnFrontend);
                }
                else if (heatExchangerCode == HeatExchangerCode.Condenser)
                {
                    source = source.Where(v => v.HeadersOrientation != WpHeadersOrientation.NotApplicable);
                }
            }
            //se è uno scambiatore vapore sono escluse quelle con collettori a 90° o MIRRORED
            else
            {
                // For steam exchangers the group argument is not used. Split headers are excluded,
                // and only AirCooled positions, or Heater positions with NotApplicable
                // orientation, are kept, limited to Middle or Upper types.
                source = source.Where(v => v.HeadersOrientation != WpHeadersOrientation.SplitOnBackend &&
                                          v.HeadersOrientation != WpHeadersOrientation.SplitOnFrontend);

                source = source.Where(v => v.HeatExchangerGroup == HeatExchangerGroup.AirCooled || (v.HeatExchangerGroup == HeatExchangerGroup.Heater &&
                                        v.HeadersOrientation == WpHeadersOrientation.NotApplicable));

                source = source.Where(v => v.Type == WorkingPositionType.Middle || v.Type == WorkingPositionType.Upper);
            }

            return source;
        }

        #endregion AlvaNix ojbects

        #region ELTERIA.Model objects

        /// <summary>
        /// Filtra la lista di Geometry in base a norm e operatingConditions. Quindi include solo le geometrie compatibili con Las norme e morse indicate dai relativi argomenti
        /// </summary>
        /// <param name="source">La lista di origine</param>
        /// <param name="projectType">Il tipo di progetto. Se nullo non applica il filtro</param>
        /// <param name="normsData">La norma del progetto. Se nullo non applica il filtro</param>
        /// <param name="operatingConditions">Le condizioni operative. Se nullo non applica il filtro</param>
        /// <returns>Lista di Geometry</returns>
        public static IEnumerable<Geometry> FilterBy(this IEnumerable<Geometry> source, ProjectType? projectType = null, NormsData normsData = null, OperatingConditions operatingConditions = null)
        {
            // A geometry passes only if at least one supported tube matches the norms while at
            // least one supported fin also matches. Because the fin check sits inside the tube
            // lambda, it is evaluated once for each tube.
            source = normsData == null ? source : source.Where(p => p.SupportedTubes.Any(t => t.HasMatchingNorm(normsData) && p.SupportedFins.Any(f => f.HasMatchingNorm(normsData))));

            // Tubes are checked against temperature and pressure; fins only against temperature,
            // with no pressure limit.
            source = operatingConditions == null ? source : source.Where(p => p.SupportedTubes.Any(t => operatingConditions.AllowsParameters(t.MinTemp, t.MaxTemp, t.MaxPressure) &&
                                                                                                   p.SupportedFins.Any(f => operatingConditions.AllowsParameters(f.MinTemp, f.MaxTemp))));

            // Other project types, including null, get no type-specific exclusion, and TEST
            // geometries are removed in every case.
            if (projectType == ProjectType.ThermCalc)
                source = source.Where(p => p.Code != GeometryType.A_PlugFin && p.Code != GeometryType.C_Raschig);
            else if (projectType == ProjectType.Recovery)
                source = source.Where(v => v.FinsCoefficients.Count != 0);

            //Eliminazione TEST
            source = source.Where(v => v.Code != GeometryType.TEST);

            return source;
        }

        /// <summary>
        /// Filtra la lista di DripTrayType in base alla tipologia di condotto o flangiato
        /// </summary>
        /// <param name="source">La lista di origini</param>
        /// <param name="isDuctExecution">Determina se il filtro deve mettere in escludere Gli Elimination Plane</param>
        /// <returns>Lista di DripTrayType</returns>
        public static IEnumerable<DripTrayType> FilterBy(this IEnumerable<DripTrayType> source, bool? isDuctExecution = null)
        {
            // true keeps only Type3 and NONE; false keeps everything except Type3; null keeps all.
            source = isDuctExecution == null ? source : source.Where(v => isDuctExecution == true && (v == DripTrayType.Type3 || v == DripTrayType.NONE) || isDuctExecution == false && v != DripTrayType.Type3);
            return source;
        }

        /// <summary>
        /// Filtra la lista <see cref="CoverBoxType"/> non esegue selezioni
        /// </summary>
        /// <param name="source">La lista d'origine</param>
        /// <returns>Restituisce la lista d'orgine come passata</returns>
        public static IEnumerable<CoverBoxType> FilterBy(this IEnumerable<CoverBoxType> source)
        {
            return source;
        }

        /// <summary>
        /// Filtra la lista di DropEliminatorType non esegue selezioni
        /// </summary>
        /// <param name="source">La lista d'origine</param>
        /// <returns>Restituisce la lista d'orgine come passata</returns>
        public static IEnumerable<DropEliminatorType> FilterBy(this IEnumerable<DropEliminatorType> source)
        {
            return source;
        }

        #endregion ELTERIA.Model objects

        #region StockItem based

        /// <summary>
        /// Filtra la lista Stock Drop Eliminator
        /// </summary>
        /// <param name="source">La lista di pezzi d'origine</param>
        /// <param name="prjDate">La data di creazione del progetto</param>
        /// <param name="type">Il tipo dell'eliminatore di gocce</param>
        /// <param name="material">Il materiale dell'eliminatore</param>
        /// <param name="pitch">Il pitch degli eliminatori</param>
        /// <param name="folders">Il numero di pieghe degli eliminatori</param>
        /// <returns>La lista fitlrata</returns>
        public static IEnumerable<StockDropEliminator> FilterBy(this IEnumerable<StockDropEliminator> source, DateTime? prjDate = null, DropEliminatorType? type = null, Material material = null, double? pitch = null, int? folders = null)
        {
            // Deprecation is strict: an item deprecated on the project date itself is excluded,
            // and a null date means it is never deprecated.
            source = prjDate == null ? source : source.Where(v => v.DeprecationDate == null || v.DeprecationDate > prjDate);
            // POLYMER requires a MetalPolymer material type, and both WOVEN types require a
            // removable item. Any other type value matches nothing and empties the list.
            source = type == null ? source : source.Where(v => (type == DropEliminatorType.POLYMER && v.MaterialType == MaterialType.MetalPolymer) || ((type == DropEliminatorType.WOVEN_TYPE_1 || type == DropEliminatorType.WOVEN_TYPE_2) && v.IsRemovable));
            source = material == null ? source : source.Where(v => v.Material == material);
            // Pitch, and elsewhere thickness and OD, are compared with AreSimilar instead of ==,
            // so floating-point values read from stock data can still match.
            source = pitch == null ? source : source.Where(v => AlvaNix.Utils.AreSimilar(v.Pitch, pitch.Value));
            source = folders == null ? source : source.Where(v => v.Folders == folders);
            return source;
        }

        /// <summary>
        /// Filtra la lista Stock Metal Sheet
        /// </summary>
        /// <param name="source">La lista di pezzi d'origine</param>
        /// <param name="prjDate">La data di creazione del progetto</param>
        /// <param name="type">Il tipo dell'eliminatore di gocce</param>
        /// <param name="bladesMaterial">Il materiale delle alette</param>
        /// <returns>La lista filtrata</returns>
        public static IEnumerable<StockMetalSheet> FilterBy(this IEnumerable<StockMetalSheet> source, DateTime? prjDate = null, DropEliminatorType? type = null, Material bladesMaterial = null)
        {
            source = prjDate == null ? source : source.Where(v => v.DeprecationDate == null || v.DeprecationDate > prjDate);
            // Only sheets usable for working positions are ever returned by this overload,
            // whatever the arguments.
            source = source.Where(v => v.Usability.HasFlag(MetalSheetUsabilities.WorkingPositionUsable));
            // NONE and POLYMER drop eliminators use no metal sheet, so these types empty the list.
            // A null type keeps it.
            source = type.HasValue && (type == DropEliminatorType.NONE || type == DropEliminatorType.POLYMER) ? Enumerable.Empty<StockMetalSheet>() : source;
            // CopperNickel blades accept sheets of any material group; any other blade material
            // requires the same group.
            source = bladesMaterial == null || bladesMaterial.GroupType == MaterialGroupType.CopperNickel ? source : source.Where(v => v.Material.GroupType == bladesMaterial.GroupType);
            return source;
        }

        /// <summary>
        /// Filtra la lista di Coating
        /// </summary>
        /// <param name="source">La lista d'origine</param>
        /// <param name="operatingConditions">Le condizioni operative</param>
        /// <param name="preCoating">La verniciatura impostata a livello di progetto generale. Se nulla non è compatibile senza verniciatura</param>
        /// <param name="isMetallic">Indica se la superficie da proteggere è zincata o meno</param>
        /// <param name="overalls">Le dimensioni di ingombro</param>
        /// <param name="weight">Il peso massimo consentito</param>
        /// <param name="finDepth">La profondità dell'aletta</param>
        /// <param name="finPitch">Il pitch dell'aletta</param>
        /// <returns>La lista filtrata</returns>
        public static IEnumerable<Coating> FilterBy(this IEnumerable<Coating> source, OperatingConditions operatingConditions = null, CoatingType preCoating = default, bool? isMetallic = null, Dimension overalls = null, double? weight = null, double? finDepth = null, double? finPitch = null)
        {
            // A NONE pre-coating, or a weight that is NaN, short-circuits to the single NONE
            // coating, and every other argument is ignored.
            if (preCoating == CoatingType.NONE || (weight != null && double.IsNaN(weight.Value)))
                return new[] { Coating.NONE };

            //Rimozione coatings con costo 0 e aggiunta del None in compatibilità con qualsiasi geometria
            source = source.Where(v => v.Cost != decimal.Zero).Concat(new[] { Coating.NONE });

            // NONE is appended before these filters, so it is subject to the temperature, size,
            // weight and fin checks that follow. Only the metallic check below exempts it
            // explicitly.
            source = operatingConditions == null ? source : source.Where(v => operatingConditions.AllowsParameters(v.MinTemp, v.MaxTemp));

            source = isMetallic == null ? source : source.Where(v => v.IsMetallic == isMetallic || v == Coating.NONE);

            // The comparison ignores orientation: the larger overall side is compared with the
            // larger limit, and the smaller with the smaller. Example: overall 1200 x 800 with
            // MaxFTA 900 and MaxFTB 1500 passes, because 1200 <= 1500 and 800 <= 900.
            source = overalls == null ? source : source.Where(v => Math.Max(overalls.Length, overalls.Height) <= Math.Max(v.MaxFTA, v.MaxFTB) && Math.Min(overalls.Length, overalls.Height) <= Math.Min(v.MaxFTA, v.MaxFTB) && overalls.Depth <= v.MaxS);
            
            source = weight == null ? source : source.Where(v => weight <= v.MaxWeight);

            source = finDepth == null ? source : source.Where(v => finDepth <= v.MaxFinDepth);

            // A fin pitch of 0 passes even when it is below MinFinSpacing, except for
            // StainlessSteel and SendzimirInsideTubes coatings.
            source = finPitch == null ? source : source.Where(v => finPitch >= v.MinFinSpacing || (finPitch == 0 && v.Code != CoatingType.StainlessSteel && v.Code != CoatingType.SendzimirInsideTubes));

            return source;
        }

        /// <summary>
        /// Filtra la lista di CoatingApplicability taglia subito tutte le applicabilità .NONE e sceglie le applicabilità presenti nel coating
        /// </summary>
        /// <param name="source">La lista d'origine</param>
        /// <param name="coating">Il coating selezionato</param>
        /// <returns>La enumerazione filtrata</returns>
        public static IEnumerable<CoatingApplicability> FilterBy(this IEnumerable<CoatingApplicability> source, Coating coating = null)
        {
            // With no coating, or the NONE coating, the only applicability offered is NONE.
            if (coating == null || coating == Coating.NONE)
                return new[] { CoatingApplicability.NONE };

            // SkipWhile drops NONE values only at the start of the list. The remaining values are
            // kept when their flags are contained in the coating's Applicability.
            return source.SkipWhile(v => v == CoatingApplicability.NONE).Where(v => coating.Applicability.HasFlag(v));
        }

        /// <summary>
        /// Filtra la lista in base al prjDate 
        /// </summary>
        /// <param name="source">Lista di origine</param>
        /// <param name="prjDate">La data del Progetto</param>
        /// <param name="finnedLength">La lunghezza colloccata</param>
        /// <returns>Lista di StockDefrostResistor</returns>
        public static IEnumerable<StockDefrostResistor> FilterBy(this IEnumerable<StockDefrostResistor> source, DateTime? prjDate = null, double? finnedLength = null, double? finThickness = null, double? finPitch = null)
        {
            source = prjDate == null ? source : source.Where(v => v.DeprecationDate == null || v.DeprecationDate > prjDate);
            // Both length bounds are inclusive. Example: MinLength 500 and MaxLength 2000 accept a
            // finned length of exactly 500 or 2000.
            source = finnedLength == null ? source : source.Where(v => v.MinLength <= finnedLength && v.MaxLength >= finnedLength);
            source = finThickness == null ? source : source.Where(v => v.MinFinThk <= finThickness);
            source = finPitch == null ? source : source.Where(v => v.MinFinPitch <= finPitch);

            return source;
        }

        /// <summary>
        /// Filtra la lista di norme tubi/flange/connection ends
        /// </summary>
        /// <param name="source">La lista di norme d'origine</param>
        /// <param name="ignorePed">
        /// Indica di non applicare ulteriori filtri di tipo PED. Necessario perchè in alcuni casi è conveniete che PED oppure Standard (in base al progetto applicare il filtro vorrebbe dire cambiare condizione)
        /// Le applicazioni PED sono prioritarie alle Standard: Se in magazzino esiste anche la PED la norma viene aggiunta alla lista sia se il progetto è PED sia se è Standard.
        /// In particolare vale per:
        /// -Liste formazione macchina
        /// -Tubi setti
        /// -Per le Connection End che sono definite Standard la funzione le restituisce anche se il progetto è PED. (Valvole 40mm in ione con X530, definite Standard ma magari interessa l'ESAM)
        /// -Tutto ciò che riguarda le norme delle flange e dei joint, in questo caso è il chiamate
        /// che deve definire il parametro in base al contesto
        /// </param>
        /// <param name="governingLaws">Le leggi governanti</param>
        /// <param name="designCode">Il codice di progetto</param>
        /// <param name="pedCategory">La categoria PED</param>
        /// <returns>Reutrns the extended list</returns>
        public static IEnumerable<ProductNorm> FilterBy(this IEnumerable<ProductNorm> source, bool ignorePed, GoverningLaws? governingLaws = null, DesignCode? designCode = null, PedCategory? pedCategory = null, bool? isUstamp = null)
        {
            // With ignorePed set, none of these filters run, but the ordering below is still
            // applied.
            if (!ignorePed)
            {
                // Governing laws and design codes are flag sets. A value of 0 disables the check,
                // otherwise any shared bit is enough.
                source = governingLaws == null ? source : source.Where(v => governingLaws == 0 || (v.GoverningLaws & governingLaws) != 0);
                source = designCode == null ? source : source.Where(v => designCode == 0 || (v.DesignCode & designCode) != 0);
                // The categories on both sides are compared as ordered values, so a norm qualifies
                // for every project category at or above its own.
                source = pedCategory == null ? source : source.Where(v => v.PedCategory <= pedCategory);
                // Only isUstamp == true restricts the list to ASME-only norms.
                source = isUstamp != true ? source : source.Where(v => v.IsAsmeOnly);
            }
            // Norms that contain the whole requested design code come first (true sorts after
            // false, hence Descending). With a null designCode every key is false and the order
            // stays as it is.
            return source.OrderByDescending(v => designCode != null && v.DesignCode.HasFlag(designCode.Value));
        }

        /// <summary>
        /// Filtra la lista di norme per i giunti
        /// </summary>
        /// <param name="source">La lista di norme d'origine</param>
        /// <param name="ignorePed">
        /// Indica di non applicare ulteriori filtri di tipo PED. Necessario perchè in alcuni casi è conveniete che PED oppure Standard (in base al progetto applicare il filtro vorrebbe dire cambiare condizione)
        /// Le applicazioni PED sono prioritarie alle Standard: Se in magazzino esiste anche la PED la norma viene aggiunta alla lista sia se il progetto è PED sia se è Standard.
        /// In particolare vale per:
        /// -Liste formazione macchina
        /// -Tubi setti
        /// -Per le Connection End che sono definite Standard la funzione le restituisce anche se il progetto è PED. (Valvole 40mm in ione con X530, definite Standard ma magari interessa l'ESAM)
        /// -Tutto ciò che riguarda le norme delle flange e dei joint, in questo caso è il chiamate
        /// che deve definire il parametro in base al contesto
        /// </param>
        public static IEnumerable<JointNorm> FilterBy(this IEnumerable<JointNorm> source, bool ignorePed, GoverningLaws? governingLaws = null, DesignCode? designCode = null, PedCategory? pedCategory = null)
        {
            source = governingLaws == null ? source : source.Where(v => governingLaws == 0 || (v.GoverningLaws & governingLaws) != 0);
            source = designCode == null ? source : source.Where(v => designCode == 0 || (v.DesignCode & designCode) != 0);
            // Unlike the product-norm overload, ignorePed here skips only the category check; laws
            // and design code are always filtered.
            source = ignorePed || pedCategory == null ? source : source.Where(v => v.MaxPedCategory <= pedCategory);
            return source;
        }

        /// <summary>
        /// Filtra la lista di Stock Item pretesi come Lamiere in base alle Norme, condizioni operative, materiale tubo e utilizzo.
        /// </summary>
        /// <param name="source">La lista di oggetti</param>
        /// <param name="normsData">Norme associate agli elementi lamiere da filtrare</param>
        /// <param name="operatingConditions">Condizioni operative associate agli elementi lamiere da filtrare</param>
        /// <param name="tubesMaterial">Tipologia tubi associata agli elementi lamiere da filtrare</param>
        /// <param name="usability">Tipologia di utilizzo dell'elemento lamiere da filtrare</param>
        /// <param name="material">Il materiale della lamiera da ricercare</param>
        /// <param name="thickness">Lo spessore della lamiera da ricercare</param>
        /// <param name="coverBoxType">La tipologia dl'eemento del cover Box</param>
        /// <returns>Restituisce un'enumerazione di Stock Item L</returns>
        public static IEnumerable<StockMetalSheet> FilterBy(this IEnumerable<StockMetalSheet> source, DateTime? prjDate = null, NormsData normsData = null, OperatingConditions operatingConditions = null, Material tubesMaterial = null, MetalSheetUsabilities? usability = null, Material material = null, double? thickness = null, CoverBoxType? coverBoxType =null)
        {

            // Only this StockMetalSheet overload takes usability and cover-box arguments; the
            // other one always requires WorkingPositionUsable.
            source = prjDate == null ? source : source.Where(v => v.DeprecationDate == null || v.DeprecationDate > prjDate);

            source = tubesMaterial == null ? source : source.Where(v => v.HasCompatibleMaterials(StockItemType.Tube, tubesMaterial.Type));

            // A usability of NONE returns nothing; any other value requires all of its flags to be
            // present on the sheet.
            source = usability == null ? source : usability == MetalSheetUsabilities.NONE ? Enumerable.Empty<StockMetalSheet>() : source.Where(v => v.Usability.HasFlag(usability));

            // Norms are checked only for sheets requested as cover-box usable for a ResistorsBox;
            // other sheets skip the norm check. A null usability also skips the norm check.
            source = normsData == null || usability == null || !usability.Value.HasFlag(MetalSheetUsabilities.CoverBoxUsable) || coverBoxType != CoverBoxType.ResistorsBox ? source : source.Where(v => v.HasMatchingNorm(normsData));

            // Passing PositiveInfinity as the pressure limit means sheets are checked on
            // temperature only.
            source = operatingConditions == null ? source : source.Where(v => operatingConditions.AllowsParameters(v.MinTemp, v.MaxTemp, double.PositiveInfinity));

            source = material == null ? source : source.Where(v => v.Material == material);

            source = thickness == null ? source : source.Where(v => AlvaNix.Utils.AreSimilar(v.Thickness, thickness.Value));

            // Results come out thinnest first.
            source = source.OrderBy(v => v.Thickness);

            return source;
        }

        /// <summary>
        /// Filtra la lista di Stock Item pretesi come Alette in base alle Norme, condizioni operative, materiale tubo.
        /// </summary>
        /// <param name="source">La lista di oggetti</param>
        /// <param name="normsData">Norme associate agli elementi Alette da filtrare</param>
        /// <param name="operatingConditions">Condizioni operative associate agli elementi Alette da filtrare</param>
        /// <param name="tubesMaterial">Tipologia tubi associata agli elementi Alette da filtrare</param>
        /// <param name="hasBareTubes">Indica la presenza di fori bare tubes e quindi di beans specifici</param>
        /// <param name="shape">La forma delle alette da ricercare</param>
        /// <param name="finPitch">Il passo alette desiderato</param>
        /// <param name="material">Il materiale desiderato</param>
        /// <param name="thickness">Lo spessore desiderato</param>
        /// <returns>Restituisce un'enumerazione di Stock Item A</returns>
        public static IEnumerable<StockFin> FilterBy(this IEnumerable<StockFin> source, DateTime? prjDate = null, NormsData normsData = null, OperatingConditions operatingConditions = null, Material tubesMaterial = null, bool? hasBareTubes = null, FinsShapes shape = FinsShapes.NONE, double? finPitch = null, Material material = null, double? thickness = null)
        {

            source = prjDate == null ? source : source.Where(v => v.DeprecationDate == null || v.DeprecationDate > prjDate);
            // Only hasBareTubes == true empties the fin list; false and null leave it unchanged.
            source = hasBareTubes != true ? source : Enumerable.Empty<StockFin>();
            source = tubesMaterial == null ? source : source.Where(v => v.HasCompatibleMaterials(StockItemType.Tube, tubesMaterial.Type));
            source = normsData == null ? source : source.Where(v => v.HasMatchingNorm(normsData));
            source = operatingConditions == null ? source : source.Where(v => operatingConditions.AllowsParameters(v.MinTemp, v.MaxTemp, double.PositiveInfinity));
            source = shape == FinsShapes.NONE ? source : source.Where(v => v.Shape == shape);
            // Both pitch bounds are inclusive.
            source = finPitch == null ? source : source.Where(v => v.MaxPitch >= finPitch && v.MinPitch <= finPitch);
            source = material == null ? source : source.Where(v => v.Material == material);
            source = thickness == null ? source : source.Where(v => AlvaNix.Utils.AreSimilar(v.Thickness, thickness.Value));
            // Curved fins come first, then thinner fins, then wider ones.
            source = source.OrderByDescending(v => v.Shape == FinsShapes.CURVED).ThenBy(v => v.Thickness).ThenByDescending(v => v.Width);

            return source;
        }

        /// <summary>
        /// Filtra la lista di Stock Item pretesi come Tubi in base alle Norme, condizioni operative, etc...
        /// </summary>
        /// <param name="source">La lista di oggetti</param>
        /// <param name="normsData">La coppia di norme da considerare per filtrare gli item della lista</param>
        /// <param name="operatingConditions">le condizioni operative rispetto alle quali selezionare gli item della lista</param>
        /// <param name="isBareTubes">Se vero restituisce solo i tubi che supportano i bare tubes</param>
        /// <param name="material">Il materiale del tubo</param>
        /// <param name="thickness">Lo spessore del tubo</param>
        /// <returns>Restituisce un'enumerazione di Stock Item T</returns>
        public static IEnumerable<StockTube> FilterBy(this IEnumerable<StockTube> source, DateTime? prjDate = null, HeatExchangerType heType = null, NormsData normsData = null, OperatingConditions operatingConditions = null, bool? isBareTubes = null, Material material = null, double? thickness = null)
        {
            source = prjDate == null ? source : source.Where(v => v.DeprecationDate == null || v.DeprecationDate > prjDate);

            // ALL pipes suit any type. HE_GROUP_ONLY pipes need an AirCooled, Recovery or Heater
            // group. MONOPHASE_ONLY pipes need a MonoPhase group or a SteamRadiator code.
            source = heType == null ? source : source.Where(v => v.HETypeUsage == PipeHETypeUsage.ALL
                            || (v.HETypeUsage == PipeHETypeUsage.HE_GROUP_ONLY && (heType?.Group == HeatExchangerGroup.AirCooled || heType?.Group == HeatExchangerGroup.Recovery || heType?.Group == HeatExchangerGroup.Heater))
                            || (v.HETypeUsage == PipeHETypeUsage.MONOPHASE_ONLY && (heType?.Group == HeatExchangerGroup.MonoPhase || heType?.Code == HeatExchangerCode.SteamRadiator))
                    );

            source = normsData == null ? source : source.Where(v => v.HasMatchingNorm(normsData));
            source = operatingConditions == null ? source : source.Where(v => operatingConditions.AllowsParameters(v.MinTemp, v.MaxTemp, v.MaxPressure));
            source = isBareTubes != true ? source : source.Where(v => v.SupportsBareTubes);
            source = material == null ? source : source.Where(v => v.Material == material);
            source = thickness == null ? source : source.Where(v => AlvaNix.Utils.AreSimilar(v.Thickness, thickness.Value));
            // Smallest OD first, then thinnest.
            source = source.OrderBy(v => v.OD).ThenBy(v => v.Thickness);

            return source;
        }

        /// <summary>
        /// Filtra la lista di StockDistributor
        /// </summary>
        /// <param name="source">La lista d'origine</param>
        /// <param name="normsData">Norme da considerare per filtrare la lista</param>
        /// <param name="operatingConditions">Condizioni operative rispetto alle quali filtrare la lista</param>
        /// <param name="od">Diametro del distributore</param>
        /// <param name="capillarHolesCount">
        /// Cerca un distributore che abbia associato un numero di fori capillari uguali.
        /// Utilizza il valore come valore minimo di ricerca, se non trova valori uguali allora i distributori in lista potrebbero anche avere più fori di quanti ne chiede il parametro in input
        /// </param>
        /// <returns>Enumerazione con i distributori filtrati</returns>
        public static IEnumerable<JointedItem<StockDistributor>> FilterBy(this IEnumerable<JointedItem<StockDistributor>> source, DateTime? prjDate = null, NormsData normsData = null, OperatingConditions operatingConditions = null, double? od = null, int? capillarHolesCount = null)
        {
            source = prjDate == null ? source : source.Where(v => v.Item.DeprecationDate == null || v.Item.DeprecationDate > prjDate);

            source = normsData == null ? source : source.Where(v => v.Item.HasMatchingNorm(normsData) && v.Joint.HasMatchingNorm(normsData));

            // The temperature range checked is the overlap of item and joint. Example: item
            // -20..150 with joint -40..120 is checked as -20..120. Distributors are checked
            // without a pressure limit.
            source = operatingConditions == null ? source : source.Where(v => operatingConditions.AllowsParameters(Math.Max(v.Item.MinTemp, v.Joint.MinTemp), Math.Min(v.Item.MaxTemp, v.Joint.MaxTemp), double.PositiveInfinity));

            source = od == null ? source : source.Where(v => AlvaNix.Utils.AreSimilar(v.Item.ODcapillar, od.Value));

            // Only distributors with at least the requested number of capillary holes are kept, so
            // the result can include ones with more holes.
            source = capillarHolesCount == null ? source : source.Where(v => v.Item.CapillarHolesCount >= capillarHolesCount).OrderBy(v => v.Item.CapillarHolesCount);

            // Fewest holes come first, so the closest match to the requested count leads, then the
            // smaller capillary OD.
            source = source.OrderBy(v => v.Item.CapillarHolesCount).ThenBy(v => v.Item.ODcapillar);

            return source;
        }

        /// <summary>
        /// Filtra la lista JointedItem StockPipe
        /// </summary>
        /// <param name="source">La lista d'origine</param>
        /// <param name="prjDate">La data di creazione del progetto</param>
        /// <param name="normsData">Norme da considerare per filtrare la lista</param>
        /// <param name="operatingConditions">Condizioni operative rispetto alle quali filtrare la lista</param>
        /// <param name="material">Il materiale d'interesse</param>
        /// <param name="norm">La norma d'interesse</param>
        /// <param name="od">Il diametro esterno</param>
        /// <param name="thickness">Lo spessore</param>
        public static IEnumerable<JointedItem<StockPipe>> FilterBy(this IEnumerable<JointedItem<StockPipe>> source, DateTime? prjDate = null, NormsData normsData = null, OperatingConditions operatingConditions = null, Material material = null, ProductNorm norm = null, double? od = null, double? thickness = null)
        {

            source = prjDate == null ? source : source.Where(v => v.Item.DeprecationDate == null || v.Item.DeprecationDate > prjDate);

            source = normsData == null ? source : source.Where(v => v.Item.HasMatchingNorm(normsData) && v.Joint.HasMatchingNorm(normsData));

            // The pressure limit comes from the pipe alone; joints contribute only temperature.
            source = operatingConditions == null ? source : source.Where(v => operatingConditions.AllowsParameters(Math.Max(v.Item.MinTemp, v.Joint.MinTemp), Math.Min(v.Item.MaxTemp, v.Joint.MaxTemp), v.Item.MaxPressure));

            source = material == null ? source : source.Where(v => v.Item.Material == material);

            source = norm == null ? source : source.Where(v => v.Item.Norms.Contains(norm));

            source = od == null ? source : source.Where(v => AlvaNix.Utils.AreSimilar(v.Item.OD, od.Value));

            source = thickness == null ? source : source.Where(v => AlvaNix.Utils.AreSimilar(v.Item.Thickness, thickness.Value));

            source = source.OrderBy(v => v.Item.OD).ThenBy(v => v.Item.Thickness);

            return source;
        }

        /// <summary>
        /// Filtra la lista DoubleJointedItem StockPipe
        /// </summary>
        /// <param name="source">La lista d'origine</param>
        /// <param name="prjDate">La data di creazione del progetto</param>
        /// <param name="normsData">Norme da considerare per filtrare la lista</param>
        /// <param name="operatingConditions">Condizioni operative rispetto alle quali filtrare la lista</param>
        /// <param name="material">Il materiale d'interesse</param>
        /// <param name="norm">La norma d'interesse</param>
        /// <param name="circuitsCount">Il numero di circuiti assegnati alla lista dei collettori da filtrare</param>
        /// <param name="od">Il diametro esterno</param>
        /// <param name="thickness">Lo spessore</param>
        /// <returns>Restituisce la lista di collettori con ingressi filettati</returns>
        public static IEnumerable<DoubleJointedItem<StockPipe>> FilterBy(this IEnumerable<DoubleJointedItem<StockPipe>> source, DateTime? prjDate = null, HeatExchangerType heType = null, NormsData normsData = null, OperatingConditions operatingConditions = null, Material material = null, ProductNorm norm = null, int? circuitsCount = null, double? od = null, double? thickness = null)
        {
            source = prjDate == null ? source : source.Where(v => v.Item.DeprecationDate == null || v.Item.DeprecationDate > prjDate);

            source = heType == null ? source : source.Where(v => v.Item.HETypeUsage == PipeHETypeUsage.ALL
                                || (v.Item.HETypeUsage == PipeHETypeUsage.HE_GROUP_ONLY && (heType?.Group == HeatExchangerGroup.AirCooled || heType?.Group == HeatExchangerGroup.Recovery || heType?.Group == HeatExchangerGroup.Heater))
                                 || (v.Item.HETypeUsage == PipeHETypeUsage.MONOPHASE_ONLY && (heType?.Group == HeatExchangerGroup.MonoPhase || heType?.Code == HeatExchangerCode.SteamRadiator))
                        );

            source = normsData == null ? source : source.Where(v => v.Item.HasMatchingNorm(normsData) && v.FirstJoint.HasMatchingNorm(normsData) && v.SecondJoint.HasMatchingNorm(normsData));

            // All three parts must admit the temperature, so the checked range is the overlap of
            // item, first joint and second joint.
            source = operatingConditions == null ? source : source.Where(v => operatingConditions.AllowsParameters(Math.Max(v.Item.MinTemp, Math.Max(v.FirstJoint.MinTemp, v.SecondJoint.MinTemp)), Math.Min(v.Item.MaxTemp, Math.Min(v.FirstJoint.MaxTemp, v.SecondJoint.MaxTemp)), v.Item.MaxPressure));

            // With more than one circuit, tube headers are excluded; a null count or a count of 0
            // or 1 keeps them.
            source = circuitsCount == null || circuitsCount <= 1 ? source : source.Where(v => !v.Item.IsTubeHeader);

            source = material == null ? source : source.Where(v => v.Item.Material == material);

            source = norm == null ? source : source.Where(v => v.Item.Norms.Contains(norm));

            source = od == null ? source : source.Where(v => AlvaNix.Utils.AreSimilar(v.Item.OD, od.Value));

            source = thickness == null ? source : source.Where(v => AlvaNix.Utils.AreSimilar(v.Item.Thickness, thickness.Value));

            source = source.OrderBy(v => v.Item.OD).ThenBy(v => v.Item.Thickness);

            return source;
        }

        /// <summary>
        /// Filtra la lista Stock Connection End sempren (indipendentemente dagli input oltre la data) restituisca anche gli elementi precedenti alla data, con DeprecationDate uguale a null, per gli elementi di tipo Custom e NoMaterial.
        /// Questo è necessario perchè in molti casi, lavorando con stock vecchi e quindi con tutte le release che tali non sono affatto, il fatto di non poter trovare tali elementi
        /// paralizzerebbe parte del sistema
        /// </summary>
        /// <param name="source">La lista d'origine</param>
        /// <param name="normsData">Norme da considerare per filtrare la lista</param>
        /// <param name="operatingConditions">Condizioni operative rispetto alle quali filtrare la lista</param>
        /// <param name="heType">Il tipo di apparrecchio d'interesse</param>
        /// <param name="type">Il tipo di Connection End</param>
        /// <param name="material">Il materiale</param>
        /// <param name="norm">La norma</param>
        /// <param name="pn">Il pn di interesse</param>
        /// <returns>Restituisce un'enumerazione di valori connection end</returns>
        public static IEnumerable<StockConnectionEnd> FilterBy(this IEnumerable<StockConnectionEnd> source, DateTime? prjDate = null, NormsData normsData = null, OperatingConditions operatingConditions = null, HeatExchangerType heType = null, ConnectionEndType? type = null, Material material = null, ProductNorm norm = null, int? pn = null)
        {
            // Only External and Technological connection ends are ever returned, whatever the
            // other arguments are.
            source = source.Where(v => v.Group == ConnectionEndGroup.External || v.Group == ConnectionEndGroup.Technological);
            source = prjDate == null ? source : source.Where(v => v.DeprecationDate == null || v.DeprecationDate > prjDate);
            // Connection ends of type NONE pass the norm and operating-condition checks
            // unconditionally.
            source = normsData == null ? source : source.Where(v => v.Type == ConnectionEndType.NONE || v.HasMatchingNorm(normsData));
            source = operatingConditions == null ? source : source.Where(v => v.Type == ConnectionEndType.NONE || operatingConditions.AllowsParameters(v.MinTemp, v.MaxTemp, v.MaxPressure));
            // SupportedHeTypes.Contains uses the equality of HeatExchangerType, so the requested
            // type must be equal to an entry in the list.
            source = heType == null ? source : source.Where(v => v.SupportedHeTypes.Contains(heType));
            source = type == null ? source : source.Where(v => v.Type == type);
            source = material == null ? source : source.Where(v => v.Material == material);
            source = norm == null ? source : source.Where(v => v.Norms.Contains(norm));
            // PN is a minimum: any rating at or above the requested one is kept.
            source = pn == null ? source : source.Where(v => v.PN >= pn);
            // OrderBy followed by another OrderBy (not ThenBy) makes IsCustom the primary key and
            // PN the secondary key. Because LINQ's OrderBy is stable, the earlier order by Type
            // only decides the order among items with equal IsCustom and PN.
            source = source.OrderBy(v => v.Type).OrderBy(v => v.IsCustom).ThenBy(v => v.PN);

            return source;
        }

        /// <summary>
        /// Filtra la lista di StockVent
        /// </summary>
        /// <param name="source">La lista d'origine</param>
        /// <param name="prjDate">La data del progetto</param>
        /// <param name="normsData">Norme da considerare per filtrare la lista</param>
        /// <param name="operatingConditions">Condizioni operative rispetto alle quali filtrare la lista</param>
        /// <param name="type">La tipologia di vent</param>
        /// <param name="od">Il diametro nominale d'interesse</param>
        /// <returns>Restituisce l'enumerazione di vent filtrati</returns>
        public static IEnumerable<JointedItem<StockVent>> FilterBy(this IEnumerable<JointedItem<StockVent>> source, DateTime? prjDate = null, NormsData normsData = null, OperatingConditions operatingConditions = null, VentType? type = null, double? od = null)
        {
            source = prjDate == null ? source : source.Where(v => v.Item.DeprecationDate == null || v.Item.DeprecationDate > prjDate);

            source = normsData == null ? source : source.Where(v => v.Item.HasMatchingNorm(normsData) && v.Joint.HasMatchingNorm(normsData));

            // Vents are checked on the overlapping temperature range only, with no pressure limit.
            source = operatingConditions == null ? source : source.Where(v => operatingConditions.AllowsParameters(Math.Max(v.Item.MinTemp, v.Joint.MinTemp), Math.Min(v.Item.MaxTemp, v.Joint.MaxTemp), double.PositiveInfinity));

            source = type == null ? source : source.Where(v => v.Item.Type == type);

            source = od == null ? source : source.Where(v => AlvaNix.Utils.AreSimilar(v.Item.OD, od.Value));

            source = source.OrderBy(v => v.Item.OD);

            return source;
        }

        /// <summary>
        /// Filtra la lista di StockConnectionEnd sempren (indipendentemente dagli input oltre la data) restituisca anche gli elementi precedenti alla data, con DeprecationDate uguale a null, per gli elementi di tipo Custom e NoMaterial.
        /// Questo è necessario perchè in molti casi, lavorando con stock vecchi e quindi con tutte le release che tali non sono affatto, il fatto di non poter trovare tali elementi
        /// paralizzerebbe parte del sistema
        /// </summary>
        /// <param name="source">La lista d'origine</param>
        /// <param name="normsData">Norme da considerare per filtrare la lista</param>
        /// <param name="operatingConditions">Condizioni operative rispetto alle quali filtrare la lista</param>
        /// <param name="heType">Il tipo di apparrecchio d'interesse</param>
        /// <param name="type">Il tipo di Connection End</param>
        /// <param name="material">Il materiale</param>
        /// <param name="norm">La norma</param>
        /// <param name="pn">Il pn di interesse</param>
        /// <returns>Restituisce un'enumerazione di valori connection end filtrati</returns>
        public static IEnumerable<JointedItem<StockConnectionEnd>> FilterBy(this IEnumerable<JointedItem<StockConnectionEnd>> source, DateTime? prjDate = null, NormsData normsData = null, OperatingConditions operatingConditions = null, HeatExchangerType heType = null, ConnectionEndType? type = null, Material material = null, ProductNorm norm = null, int? pn = null)
        {
            source = prjDate == null ? source : source.Where(v => v.Item.DeprecationDate == null || v.Item.DeprecationDate > prjDate);
            source = normsData == null ? source : source.Where(v => v.Item.HasMatchingNorm(normsData) && v.Joint.HasMatchingNorm(normsData));
            source = operatingConditions == null ? source : source.Where(v => operatingConditions.AllowsParameters(Math.Max(v.Item.MinTemp, v.Joint.MinTemp), Math.Min(v.Item.MaxTemp, v.Joint.MaxTemp), v.Item.MaxPressure));
            source = heType == null ? source : source.Where(v => v.Item.SupportedHeTypes.Contains(heType));
            source = type == null ? source : source.Where(v => v.Item.Type == type);
            source = material == null ? source : source.Where(v => v.Item.Material == material);
            source = norm == null ? source : source.Where(v => v.Item.Norms.Contains(norm));
            source = pn == null ? source : source.Where(v => v.Item.PN >= pn);
            // Same ordering as the unjointed overload: the second OrderBy makes Item.IsCustom the
            // primary key, then Item.PN. Item.Type only survives as the tie order, through the
            // stability of OrderBy.
            source = source.OrderBy(v => v.Item.Type).OrderBy(v => v.Item.IsCustom).ThenBy(v => v.Item.PN);
            return source;
        }

        /// <summary>
        /// Filtra la lista DoubleJointedItem StockCapillar
        /// </summary>
        /// <param name="source">La lista d'origine</param>
        /// <param name="prjDate">La data del progetto</param>
        /// <param name="normsData">Norme da considerare per filtrare la lista</param>
        /// <param name="operatingConditions">Condizioni operative rispetto alle quali filtrare la lista</param>
        /// <param name="material">Il materiale d'interesse</param>
        /// <param name="od">Il diametro esterno</param>
        /// <param name="thickness">Lo spessore</param>
        /// <returns>Restituisce la lista di capillari filtrati</returns>
        public static IEnumerable<DoubleJointedItem<StockCapillar>> FilterBy(this IEnumerable<DoubleJointedItem<StockCapillar>> source, DateTime? prjDate = null, NormsData normsData = null, OperatingConditions operatingConditions = null, Material material = null, double? od = null, double? thickness = null)
        {
            // AluminiumNickelBronze capillaries are looked up in the Copper group. A null material
            // gives group 0, which is not used because the material filter is then skipped.
            MaterialGroupType matGroup = (material != null && material.GroupType == MaterialGroupType.AluminiumNickelBronze) ? MaterialGroupType.Copper : material?.GroupType ?? 0;

            source = prjDate == null ? source : source.Where(v => v.Item.DeprecationDate == null || v.Item.DeprecationDate > prjDate);

            source = normsData == null ? source : source.Where(v => v.Item.HasMatchingNorm(normsData) && v.FirstJoint.HasMatchingNorm(normsData) && v.SecondJoint.HasMatchingNorm(normsData));

            source = operatingConditions == null ? source : source.Where(v => operatingConditions.AllowsParameters(Math.Max(v.Item.MinTemp, Math.Max(v.FirstJoint.MinTemp, v.SecondJoint.MinTemp)), Math.Min(v.Item.MaxTemp, Math.Min(v.FirstJoint.MaxTemp, v.SecondJoint.MaxTemp)), double.PositiveInfinity));

            // Capillars match on material group rather than on the exact material, unlike the
            // other pipe overloads.
            source = material == null ? source : source.Where(v => v.Item.Material.GroupType == matGroup);

            source = od == null ? source : source.Where(v => AlvaNix.Utils.AreSimilar(v.Item.OD, od.Value));

            source = thickness == null ? source : source.Where(v => AlvaNix.Utils.AreSimilar(v.Item.Thickness, thickness.Value));

            source = source.OrderBy(v => v.Item.OD);

            return source;
        }

        /// <summary>
        /// Filtra una lista di Joint
        /// </summary>
        /// <param name="source">La lista di origine</param>
        /// <param name="normsData">La norma del progetto. Se nullo non applica il filtro</param>
        /// <param name="operatingConditions">Le condizioni operative. Se nullo non applica il filtro</param>
        /// <returns>Lista di Joint</returns>
        public static IEnumerable<Joint> FilterBy(this IEnumerable<Joint> source, NormsData normsData = null, OperatingConditions operatingConditions = null)
        {
            source = normsData == null ? source : source.Where(v => v.HasMatchingNorm(normsData));
            // Joints are checked on temperature only, with no pressure limit.
            source = operatingConditions == null ? source : source.Where(v => operatingConditions.AllowsParameters(v.MinTemp, v.MaxTemp, double.PositiveInfinity));
            return source;
        }

        #endregion StockItem based

    }
}
