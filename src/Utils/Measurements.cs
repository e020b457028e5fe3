using System;
using System.Collections.Generic;

namespace Utils
{
    public class Measurements
    {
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
            ushort wrath_claims = 1901;
            List<ushort> classes = new List<ushort>();
            ushort libidfromclass = (ushort)(libidFrom * 0.0000001d);
            classes.Add(libidfromclass);
            var request = new { key = keyGraph, wrath_claims = new List<ushort>() { wrath_claims }, classes = classes, output = 1, depth = 1, libids = new List<string>() { libidFrom.ToString(), libidTo.ToString() }, administration = true };
            var result = new UMKBRequests.WebUtils().Post("https://semantics.example/api/umkb/getsemantic", Newtonsoft.Json.JsonConvert.SerializeObject(request), "application/json");
            var semanticResult = Newtonsoft.Json.JsonConvert.DeserializeObject<SemanticResult>(result.Answer);
            if (semanticResult == null || semanticResult.graph == null)
                return null;
            double? conversion = null;
            HashSet<int> indexesla = new HashSet<int>();
            HashSet<int> indexesab = new HashSet<int>();
            
            for (int i = 0; i < semanticResult.graph.Count; i++)
            {
                if (semanticResult.graph[i].ida != libidFrom && semanticResult.graph[i].ida != libidTo && semanticResult.graph[i].idb != libidFrom && semanticResult.graph[i].idb != libidTo)
                    continue;
                if (semanticResult.graph[i].ida == libidFrom)
                {
                    indexesla.Add(i);
                    if (semanticResult.graph[i].idb == libidTo)
                    {
                        if (semanticResult.graph[i].route == 1 && semanticResult.graph[i].value_b == 1) //Умножение
                            conversion = value * semanticResult.graph[i].value_c;
                        else if (semanticResult.graph[i].route == 2 && semanticResult.graph[i].value_b == 1) //Деление
                            conversion = value / semanticResult.graph[i].value_c;
                        break;
                    }
                }
                if (semanticResult.graph[i].idb == libidFrom)
                {
                    indexesla.Add(i);
                    if (semanticResult.graph[i].ida == libidTo)
                    {
                        if (semanticResult.graph[i].route == 1 && semanticResult.graph[i].value_b == 1) //Умножение
                            conversion = value / semanticResult.graph[i].value_c;
                        else if (semanticResult.graph[i].route == 2 && semanticResult.graph[i].value_b == 1) //Деление
                            conversion = value * semanticResult.graph[i].value_c;
                        break;
                    }
                }
                if (semanticResult.graph[i].ida == libidTo || semanticResult.graph[i].idb == libidTo)
                {
                    indexesab.Add(i);
                }
            }
            if (conversion == null)
            {
                foreach (var indexla in indexesla)
                {
                    bool flagmul = semanticResult.graph[indexla].ida == libidFrom;
                    uint sharedlameanx = flagmul ? semanticResult.graph[indexla].idb : semanticResult.graph[indexla].ida;
                    foreach (var indexab in indexesab)
                    {
                        bool flagdev = semanticResult.graph[indexab].ida == libidTo;
                        uint sharedbmeanx = flagdev ? semanticResult.graph[indexab].idb : semanticResult.graph[indexab].ida;
                        if (sharedlameanx == sharedbmeanx)
                        {
                            if (flagmul)
                            {
                                if (semanticResult.graph[indexla].route == 1 && semanticResult.graph[indexla].value_b == 1) //Умножение
                                    conversion = value * semanticResult.graph[indexla].value_c;
                                else if (semanticResult.graph[indexla].route == 2 && semanticResult.graph[indexla].value_b == 1) //Деление
                                    conversion = value / semanticResult.graph[indexla].value_c.Value;
                            }
                            else
                            {
                                if (semanticResult.graph[indexla].route == 1 && semanticResult.graph[indexla].value_b == 1) //Умножение
                                    conversion = value / semanticResult.graph[indexla].value_c;
                                else if (semanticResult.graph[indexla].route == 2 && semanticResult.graph[indexla].value_b == 1) //Деление
                                    conversion = value * semanticResult.graph[indexla].value_c;
                            }
                            if (flagdev)
                            {
                                if (semanticResult.graph[indexab].route == 1 && semanticResult.graph[indexab].value_b == 1) //Умножение
                                    conversion = conversion / semanticResult.graph[indexab].value_c;
                                else if (semanticResult.graph[indexab].route == 2 && semanticResult.graph[indexab].value_b == 1) //Деление
                                    conversion = conversion * semanticResult.graph[indexab].value_c;
                                else
                                    conversion = null;
                            }
                            else
                            {
                                if (semanticResult.graph[indexab].route == 1 && semanticResult.graph[indexab].value_b == 1) //Умножение
                                    conversion = conversion * semanticResult.graph[indexab].value_c;
                                else if (semanticResult.graph[indexab].route == 2 && semanticResult.graph[indexab].value_b == 1) //Деление
                                    conversion = conversion / semanticResult.graph[indexab].value_c;
                                else
                                    conversion = null;
                            }
                            break;
                        }
                    }
                    if (conversion != null)
                        break;
                }
            }
            return conversion;
        }
    }
}
