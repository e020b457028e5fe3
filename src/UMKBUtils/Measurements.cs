/*
 * Converts a number between two library ids by asking a remote semantic service for a graph of
 * edges and following at most two of them. Convert derives a concept id from the source id, posts
 * a JSON query naming both ids and the graph key, and reads the reply into the private
 * SemanticResult. It first looks for an edge joining the two ids directly, collecting edges that
 * touch either id as it scans. Failing that, it pairs a source edge with a target edge that share
 * their other endpoint. The result is null when no usable path is found.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace UMKBUtils
{
    public class Measurements
    {
        /// <summary>
        /// Shape of the service reply for JsonConvert; field names must match the JSON keys, since
        /// they are bound by name.
        /// </summary>
        private class SemanticResult
        {
            public List<Edge> graph;
            public class Edge
            {
                public uint id;
                public uint ida;
                public uint idb;
                /// <summary>
                /// An edge is used only when value_b equals 1; value_c is then the factor, and a
                /// null value_c gives a null result.
                /// </summary>
                public double? value_b;
                public double? value_c;
                /// <summary>
                /// Read from ida to idb, route 1 multiplies by value_c and route 2 divides; read
                /// from idb to ida, the operations swap.
                /// </summary>
                public short route;
            }
        }
        public static double? Convert(double value, uint libidFrom, uint libidTo, string keyGraph)
        {
            List<ushort> concids = new List<ushort>();
            // Integer part of libidFrom divided by ten million, e.g. 1234567890 gives 123.4567890,
            // truncated to 123.
            ushort concidFrom = (ushort)(libidFrom * 0.0000001);
            concids.Add(concidFrom);

            var query = new
            {
                graph = keyGraph,
                concids = new List<ushort>() { 1901 }, // источник информации - eanm 
                artpropids = concids,
                conths = 1, // все объекты одного ближайшего общего концепта
                artpaths = 1, // нужны все пути, по которым объекты наследуют получанный согласованный набор свойств 
                wids = new List<string>() { libidFrom.ToString(), libidTo.ToString() },
                values = true
            };

            // Only response.Answer is used; if it deserializes to null or holds no graph, Convert
            // returns null.
            var response = new UMKBRequests.WebUtils().Post("https://cs.semantic-service.example/api/umkb/getsemantic", JsonConvert.SerializeObject(query), "application/json");
            SemanticResult sr = JsonConvert.DeserializeObject<SemanticResult>(response.Answer);
            if (sr == null || sr.graph == null)
                return null;

            double? result = null;
            HashSet<int> firstset = new HashSet<int>();
            HashSet<int> lastset = new HashSet<int>();

            for (int k = 0; k < sr.graph.Count; k++)
            {
                // Edges that touch neither unit cannot lie on a one- or two-edge path.
                if (sr.graph[k].ida != libidFrom && sr.graph[k].ida != libidTo && sr.graph[k].idb != libidFrom && sr.graph[k].idb != libidTo)
                {
                    continue;
                }

                if (sr.graph[k].ida == libidFrom)
                {
                    firstset.Add(k);
                    // The scan stops at the first direct edge even when its route or value_b makes
                    // it unusable. Edges after it are then never added to either set.
                    if (sr.graph[k].idb == libidTo)
                    {
                        if (sr.graph[k].route == 1 && sr.graph[k].value_b == 1)
                            result = value * sr.graph[k].value_c;
                        else if (sr.graph[k].route == 2 && sr.graph[k].value_b == 1)
                            result = value / sr.graph[k].value_c;
                        break;
                    }
                }

                // Same as the branch above with the edge read backwards, so route 1 divides and
                // route 2 multiplies.
                if (sr.graph[k].idb == libidFrom)
                {
                    firstset.Add(k);
                    if (sr.graph[k].ida == libidTo)
                    {
                        if (sr.graph[k].route == 1 && sr.graph[k].value_b == 1)
                            result = value / sr.graph[k].value_c;
                        else if (sr.graph[k].route == 2 && sr.graph[k].value_b == 1)
                            result = value * sr.graph[k].value_c;
                        break;
                    }
                }

                // Candidate second legs: any edge touching the target that was not already taken
                // as a direct edge.
                if (sr.graph[k].ida == libidTo || sr.graph[k].idb == libidTo)
                {
                    lastset.Add(k);
                }
            }

            if (!result.HasValue)
            {
                foreach (int i in firstset)
                {
                    // sv is the endpoint of the first leg that is not the source, i.e. the
                    // intermediate unit.
                    bool tofrom = sr.graph[i].ida == libidFrom;
                    uint sv = tofrom ? sr.graph[i].idb : sr.graph[i].ida;

                    foreach (int j in lastset)
                    {
                        bool tofrom2 = sr.graph[j].ida == libidTo;
                        uint sv2 = tofrom2 ? sr.graph[j].idb : sr.graph[j].ida;
                        if (sv == sv2)
                        {
                            // If the first leg cannot be applied, result stays null, and the
                            // lifted arithmetic below keeps it null. Example: value 2, edge
                            // source→C with route 1 and value_c 1000 gives 2000. A target→C edge
                            // with route 1 and value_c 10 then gives 2000/10 = 200.
                            if (tofrom)
                            {
                                if (sr.graph[i].route == 1 && sr.graph[i].value_b == 1)
                                    result = value * sr.graph[i].value_c;
                                else if (sr.graph[i].route == 2 && sr.graph[i].value_b == 1)
                                    result = value / sr.graph[i].value_c;
                            }
                            else
                            {
                                if (sr.graph[i].route == 1 && sr.graph[i].value_b == 1)
                                    result = value / sr.graph[i].value_c;
                                else if (sr.graph[i].route == 2 && sr.graph[i].value_b == 1)
                                    result = value * sr.graph[i].value_c;
                            }

                            // The second leg converts from the intermediate unit into the target.
                            // An edge starting at the target is read backwards, so route 1 divides
                            // here. A leg it cannot apply leaves no result.
                            if (tofrom2)
                            {
                                if (sr.graph[j].route == 1 && sr.graph[j].value_b == 1)
                                    result = result / sr.graph[j].value_c;
                                else if (sr.graph[j].route == 2 && sr.graph[j].value_b == 1)
                                    result = result * sr.graph[j].value_c;
                                else
                                    result = null;
                            }
                            else
                            {
                                if (sr.graph[j].route == 1 && sr.graph[j].value_b == 1)
                                    result = result * sr.graph[j].value_c;
                                else if (sr.graph[j].route == 2 && sr.graph[j].value_b == 1)
                                    result = result / sr.graph[j].value_c;
                                else
                                    result = null;
                            }

                            // Only the first target edge matching this intermediate is tried; if
                            // it fails, the next first leg is tried.
                            break;
                        }
                    }
                    // The first path that converts is kept.
                    if (result.HasValue)
                        break;
                }
            }
            // Null when no direct or two-edge path applied.
            return result;
        }
    }
}
