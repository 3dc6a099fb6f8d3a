/*
 * Copies values between unrelated objects by matching public property names at run time.
 * HmsMapProperties creates a new destination and hands it to MatchAndMap, which looks up each
 * source property by exact, case-sensitive name in the destination and sets it. Properties missing
 * on either side, or whose set fails, are skipped, so the destination keeps its constructor
 * default.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace DalviLio
{
    internal static class ExtensionMethods
    {

        #region AutoMapper
        private static void MatchAndMap<TSource, TDestination>(this TSource source, TDestination destination) where TSource : class, new() where TDestination : class, new()
        {
            // With a null source, HmsMapProperties still returns a fresh, unfilled TDestination.
            if (source == null || destination == null) return;

            // GetType uses the runtime types, so properties declared on derived classes take part
            // even when TSource is inferred as object.
            List<PropertyInfo> oList = source.GetType().GetProperties().ToList();
            List<PropertyInfo> dList = destination.GetType().GetProperties().ToList();

            foreach (var sourceProperty in oList)
            {
                var destinationProperty = dList.Find(item => item.Name == sourceProperty.Name);

                if (destinationProperty != null) //auto map if exists
                {
                    try
                    {
                        // A type mismatch, a getter-only destination property or an indexed
                        // property throws here, and the catch skips only that property.
                        destinationProperty.SetValue(destination, sourceProperty.GetValue(source, null), null);
                    }
                    catch (Exception) //if anything goes wrong, do nothing
                    {
                    }
                }
            }
        }

        internal static TDestination HmsMapProperties<TDestination>(this object source) where TDestination : class, new()
        {
            TDestination o = new TDestination();
            source.MatchAndMap(o);
            return o;
        }
        #endregion
    }
}
