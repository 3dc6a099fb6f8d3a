namespace QuareTro
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text.Json.Serialization;
    using AlvaNix;

    /// <summary>
    /// Rappresenta la lista delle spedizioni per un cliente
    /// </summary>
    [Serializable]
    public sealed class PackingList
    {
        /// <summary>
        /// Tabella dei tipi di imballaggi gestiti nel Portale
        /// </summary>
        private readonly IReadOnlyDictionary<PackingCode, PackingType> packingTypes;

        /// <summary>
        /// Riferimento dell'imballo (cliente)
        /// </summary>
        /// <value>The reference.</value>
        [JsonIgnore]
        public string Reference { get; }

        /// <summary>
        /// Gets the items to pack.
        /// </summary>
        public IList<ItemToPack> ItemsToPack { get; }

        /// <summary>
        /// Gets a value indicating whether this instance is computed.
        /// </summary>
        public bool IsComputed { get; private set; }

        /// <summary>
        /// Gets or sets the packages.
        /// </summary>
        /// <value>The packages.</value>
        public IList<Package> Packages { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="PackingList"/> class.
        /// </summary>
        /// <param name="reference">The reference.</param>
        /// <param name="packingTypes">The packing types.</param>
        public PackingList(string reference, IList<ItemToPack> itemsToPack, IReadOnlyDictionary<PackingCode, PackingType> packingTypes)
        {
            this.Reference = reference;
            this.ItemsToPack = itemsToPack;
            this.packingTypes = packingTypes;
            // Packages starts empty and is replaced only by a successful Compute, so a failed run
            // leaves it empty or with the previous result.
            this.Packages = new List<Package>();
            this.IsComputed = false;
        }

        /// <summary>
        /// Computes the packing.
        /// </summary>
        /// <returns>True if the computation is successful, or false otherwise.</returns>
        public bool Compute(ICollection<ValidationOutcome> outcomes)
        {
            // Reset
            this.IsComputed = false;

            // Variabile contenente gli imballi
            var packages = new List<Package>();

            // Validazione
            if (!this.Validate(outcomes)) return false;

            // Dictionary dei gruppi di imballaggio
            var groups = new Dictionary<int, List<ItemToPack>>();

            // Analisi degli items da imballare
            foreach (var currentPack in this.ItemsToPack)
            {
                // Imballaggio di gruppo?
                var group = currentPack.PackingGroup;

                // Se non è mono imballo va aggregato ed imballato successivamente
                if (!currentPack.IsSinglePacking)
                {
                    // Items that are not single-packed are collected per PackingGroup and boxed
                    // after all single items, so the order within a group does not depend on input
                    // order.
                    List<ItemToPack> groupedPacking;
                    if (!groups.TryGetValue(group, out groupedPacking))
                    {
                        groupedPacking = new List<ItemToPack> { };
                        groups.Add(group, groupedPacking);
                    }

                    groupedPacking.Add(currentPack);
                    continue;
                }

                // Solo mono imballo → Imballa l'item
                var packingType = this.packingTypes[currentPack.PackingCode];
                // Each single-packing item gets its own package, and a looked-up PackingCode
                // missing from packingTypes throws KeyNotFoundException.
                var package = new Package(new[] { currentPack }, packingType);
                // The first single item that fails to pack aborts the whole computation, and
                // IsComputed stays false.
                if (package.Compute(outcomes))
                {
                    packages.Add(package);
                    continue;
                }

                // In caso di errore esce
                return false;
            }

            // Analisi dei gruppi
            foreach (var itemsToPack in groups.OrderBy(kv => kv.Key).Where(kv => kv.Key >= 0).Select(kv => kv.Value))
            {
                // Packages per gruppo
                var groupPackages = new List<Package>();
                // Inside one group, items are split again by PackingCode, so each crate holds only
                // one packing type.
                foreach (var packGroup in itemsToPack.GroupBy(v => v.PackingCode))
                {
                    // Imballa l'item
                    var packingType = this.packingTypes[packGroup.Key];
                    var currentPackage = new Package(packingType);

                    // Imballaggio di gruppo
                    var groupedPackages = new List<Package>();

                    // Ordina i package decrescenti per lunghezza, altezza, larghezza e peso
                    var items = packGroup
                        .OrderByDescending(v => v.Length)
                        .ThenByDescending(v => v.StackingMode)
                        .ThenByDescending(v => v.Height)
                        .ThenByDescending(v => v.Width)
                        .ThenByDescending(v => v.Weight)
                        .ToList();

                    // Aggiungi gli items di gruppo in ordine decrescente
                    for (var i = 0; i < items.Count; i++)
                    {
                        // The items are sorted longest first, then by stacking mode, height, width
                        // and weight, so the largest pieces open each crate.
                        var itemToPack = items[i];

                        // A fresh outcome set is used for each attempt, so failures from an
                        // attempt that is later retried in a new crate are not reported.
                        var itemPackages = new HashSet<ValidationOutcome>();
                        // If the item fits, move on. Otherwise the current crate is closed and the
                        // same item is retried in a new one.
                        if (currentPackage.TryAdd(itemToPack, itemPackages, true)) continue;

                        // Se il package corrente non contiene componenti
                        if (currentPackage.ItemsCount == 0)
                        {
                            // An item that fails even in an empty crate can never be packed, so
                            // its outcomes are reported and everything stops, which avoids an
                            // endless retry.
                            foreach (var itemPackage in itemPackages)
                                outcomes.Add(itemPackage);
                            return false;
                        }

                        // Aggiungi il package alla collezione
                        groupedPackages.Add(currentPackage);

                        // Resetta l'imballo
                        currentPackage = new Package(packingType);

                        // Riesegue il ciclo corrente
                        i--;
                    }

                    // Se vi sono elementi in coda li aggiunge all'imballo di Gruppo
                    if (currentPackage.ItemsCount > 0)
                        groupedPackages.Add(currentPackage);

                    // Aggiunge i package di gruppo alla collezione
                    groupPackages.AddRange(groupedPackages.Where(v => v.ItemsCount > 0));
                }

                // Aggiunge i package generali
                packages.AddRange(groupPackages.Where(v => v.ItemsCount > 0));
            }

            // Imballa la collezione corrente
            this.Packages = packages;

            // Imballaggio eseguito con successo
            this.IsComputed = true;
            // The result is published only after every single item and group has been packed.
            return true;
        }

        /// <summary>
        /// Validates the specified outcomes.
        /// </summary>
        /// <param name="outcomes">The outcomes.</param>
        /// <returns>True if the validate successfully, or false otherwise.</returns>
        private bool Validate(ICollection<ValidationOutcome> outcomes)
        {
            // Gruppo non numerico
            if (this.ItemsToPack.Any(v => v.PackingGroup < 0))
                outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error, "ErrorInvalidPackingGroup", this.Reference, this.ItemsToPack.Select(v => v.PackingGroup).Cast<object>().ToArray()));

            // Gruppi con packagig misto
            foreach (var group in this.ItemsToPack.Where(x => !x.IsSinglePacking && x.PackingGroup > 0).GroupBy(x => x.PackingGroup))
            {
                // Groups with one PackingCode are skipped. Skip(1).Any() is true only when at
                // least two distinct codes exist.
                if (!group.Select(x => x.PackingCode).Distinct().Skip(1).Any()) continue;
                // The reported arguments list only the second and later distinct codes, and only
                // the first mixed group is reported.
                outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error, "ErrorPackingGroupMixedPackingCode", this.Reference, group.Select(x => x.PackingCode).Distinct().Skip(1).Cast<object>().ToArray()));
                break;
            }

            // Nessun errore
            return outcomes.All(v => v.Outcome != ValidationOutcomeCode.Error);
        }
    }
}
