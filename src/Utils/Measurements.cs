/*
 * Converts a value between two library ids using factors from a remote semantic graph. Convert
 * posts both ids to the service and reads the returned edges. It first looks for an edge joining
 * the two ids directly, and otherwise for a two-edge path through a shared node. Each edge's
 * factor is applied by multiplication or division, depending on its route and on the direction the
 * edge is walked. The result is null when no usable path is found.
 */
using System;
using System.Collections.Generic;

namespace Utils
{
    public class Measurements
    {
        /// <summary>
        /// Mirrors only the response's edge list. An edge counts only when value_b is 1. With route
        /// 1, a quantity in ida times value_c gives idb; with route 2 it is divided instead.
        /// </summary>
        private class SemanticResult
        {
            public List<Edge> graph;
            public class Edge
            {
                public uint id;
                public uint ida;
                public uint idb;
                public double? value_b;
                public double? value_c;
                public short route;
            }
        }

        public static double? Convert(double value, uint libidFrom, uint libidTo, string keyGraph)
        {
            ushort infoSource = 1901;
            List<ushort> classes = new List<ushort>();
            // The class is the id scaled down by 10^7 and truncated, e.g. 1900000123 gives 190.
            ushort libidfromclass = (ushort)(libidFrom * 0.0000001d);
            classes.Add(libidfromclass);
            var request = new { key = keyGraph, wrath_claims = new List<ushort>() { infoSource }, classes = classes, output = 1, depth = 1, libids = new List<string>() { libidFrom.ToString(), libidTo.ToString() }, administration = true };
            var result = new UMKBRequests.WebUtils().Post("https://semantics.example/api/umkb/getsemantic", Newtonsoft.Json.JsonConvert.SerializeObject(request), "application/json");
            // A missing or unusable graph yields null rather than an exception further down.
            var semanticResult = Newtonsoft.Json.JsonConvert.DeserializeObject<SemanticResult>(result.Answer);
            if (semanticResult == null || semanticResult.graph == null)
                return null;
            double? conversion = null;
            // These hold the indexes of edges touching the source id and of edges touching the
            // target id, for the two-edge search.
            HashSet<int> indexesFrom = new HashSet<int>();
            HashSet<int> indexesTo = new HashSet<int>();
            
            for (int i = 0; i < semanticResult.graph.Count; i++)
            {
                // Edges touching neither id can't be part of any path.
                if (semanticResult.graph[i].ida != libidFrom && semanticResult.graph[i].ida != libidTo && semanticResult.graph[i].idb != libidFrom && semanticResult.graph[i].idb != libidTo)
                    continue;
                // Forward direct edge: the factor is applied as stored. The loop stops at the
                // first direct edge even when its route gives no factor, so the index sets then
                // hold only the edges seen so far.
                if (semanticResult.graph[i].ida == libidFrom)
                {
                    indexesFrom.Add(i);
                    if (semanticResult.graph[i].idb == libidTo)
                    {
                        if (semanticResult.graph[i].route == 1 && semanticResult.graph[i].value_b == 1) //Умножение
                            conversion = value * semanticResult.graph[i].value_c;
                        else if (semanticResult.graph[i].route == 2 && semanticResult.graph[i].value_b == 1) //Деление
                            conversion = value / semanticResult.graph[i].value_c;
                        break;
                    }
                }
                // Reverse direct edge: the operation is inverted. With route 1 and value_c 1000,
                // the source is 1000 times the target, so 5000 becomes 5.
                if (semanticResult.graph[i].idb == libidFrom)
                {
                    indexesFrom.Add(i);
                    if (semanticResult.graph[i].ida == libidTo)
                    {
                        if (semanticResult.graph[i].route == 1 && semanticResult.graph[i].value_b == 1) //Умножение
                            conversion = value / semanticResult.graph[i].value_c;
                        else if (semanticResult.graph[i].route == 2 && semanticResult.graph[i].value_b == 1) //Деление
                            conversion = value * semanticResult.graph[i].value_c;
                        break;
                    }
                }
                // Edges that touch both ids are handled by the direct checks above.
                if (semanticResult.graph[i].ida == libidTo || semanticResult.graph[i].idb == libidTo)
                {
                    indexesTo.Add(i);
                }
            }
            if (conversion == null)
            {
                // For each source edge, the node at its far end must equal the far end of some
                // target edge. flagmul marks a source edge walked forward.
                foreach (var indexFrom in indexesFrom)
                {
                    bool flagmul = semanticResult.graph[indexFrom].ida == libidFrom;
                    uint sharedFrom = flagmul ? semanticResult.graph[indexFrom].idb : semanticResult.graph[indexFrom].ida;
                    foreach (var indexTo in indexesTo)
                    {
                        // flagdev marks a target edge stored from the target, so it is walked
                        // backward and its factor is inverted. Example: source to X with route 1
                        // and factor 100, target to X with route 1 and factor 10. The value 3
                        // becomes 300, then 30.
                        bool flagdev = semanticResult.graph[indexTo].ida == libidTo;
                        uint sharedTo = flagdev ? semanticResult.graph[indexTo].idb : semanticResult.graph[indexTo].ida;
                        if (sharedFrom == sharedTo)
                        {
                            if (flagmul)
                            {
                                if (semanticResult.graph[indexFrom].route == 1 && semanticResult.graph[indexFrom].value_b == 1) //Умножение
                                    conversion = value * semanticResult.graph[indexFrom].value_c;
                                else if (semanticResult.graph[indexFrom].route == 2 && semanticResult.graph[indexFrom].value_b == 1) //Деление
                                    conversion = value / semanticResult.graph[indexFrom].value_c.Value;
                            }
                            else
                            {
                                if (semanticResult.graph[indexFrom].route == 1 && semanticResult.graph[indexFrom].value_b == 1) //Умножение
                                    conversion = value / semanticResult.graph[indexFrom].value_c;
                                else if (semanticResult.graph[indexFrom].route == 2 && semanticResult.graph[indexFrom].value_b == 1) //Деление
                                    conversion = value * semanticResult.graph[indexFrom].value_c;
                            }
                            // A null from the first hop stays null through the lifted arithmetic.
                            // An unsupported second route clears the result explicitly.
                            if (flagdev)
                            {
                                if (semanticResult.graph[indexTo].route == 1 && semanticResult.graph[indexTo].value_b == 1) //Умножение
                                    conversion = conversion / semanticResult.graph[indexTo].value_c;
                                else if (semanticResult.graph[indexTo].route == 2 && semanticResult.graph[indexTo].value_b == 1) //Деление
                                    conversion = conversion * semanticResult.graph[indexTo].value_c;
                                else
                                    conversion = null;
                            }
                            else
                            {
                                if (semanticResult.graph[indexTo].route == 1 && semanticResult.graph[indexTo].value_b == 1) //Умножение
                                    conversion = conversion * semanticResult.graph[indexTo].value_c;
                                else if (semanticResult.graph[indexTo].route == 2 && semanticResult.graph[indexTo].value_b == 1) //Деление
                                    conversion = conversion / semanticResult.graph[indexTo].value_c;
                                else
                                    conversion = null;
                            }
                            // Only the first shared-node match per source edge is tried; the outer
                            // loop goes on to the next source edge while the result is still null.
                            break;
                        }
                    }
                    if (conversion != null)
                        break;
                }
            }
            // Matches are taken in the sets' enumeration order, so with several paths the first
            // usable one found wins.
            return conversion;
        }
    }
}
