/*
 * Converts a value between two units by asking a remote semantic service for the graph around them
 * and walking the edges it returns. Each edge links two ids and carries a factor, value_c. An edge
 * is usable only when value_b is 1, and its route field, together with the end the conversion
 * enters from, decides whether the value is multiplied or divided by the factor. A direct edge
 * from source to target is tried first, then a two-edge path through a shared intermediate id.
 * Null is returned when there is no graph or no usable path.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using UMKBRequests;

namespace UMKBUtils{
    public class Units{
        /// <summary>
        /// Holds the shape of the JSON response as Json.NET reads it, with fields matched by name.
        /// ida and idb are an edge's two endpoint ids.
        /// </summary>
        class SemanticResult{
            public List<Edge> graph;
            public class Edge{
                public uint id;
                public uint ida;
                public uint idb;
                public double? value_b; 	
                public double? value_c;
                public short route;
            }
        }
        /// <summary>
        /// Example of a direct edge: ida = libidFrom, idb = libidTo, route 1, value_b 1 and value_c
        /// 1000 turn 2 into 2000. The same edge stored the other way round (ida = libidTo) turns 2
        /// into 0.002.
        /// </summary>
        public static double? Convert(double value, uint libidFrom, uint libidTo, string keyGraph){
            List<ushort> libids_rel = new List<ushort>();
            // Multiplying by 0.0000001 and truncating takes the part above 10,000,000, the same
            // lib that Converter.FromBigId extracts. For example, 1900000123 gives 190.
            ushort libidRel = (ushort)((libidFrom)*0.0000001);
            libids_rel.Add(libidRel);
            // This anonymous object is serialized as the request body, and its property names
            // become the JSON keys the service receives.
            var filterSemantic = new{
                graph = keyGraph,
                libids_rel = new List<ushort>{1901},
                libids_for_dictionary = libids_rel,
                layers = 1,
                routes = 1,
                filter_cong = new List<string>{libidFrom.ToString(), libidTo.ToString()},
                only_base_doc = true
            };
            var jsonFilter = JsonConvert.SerializeObject(filterSemantic);
            var response = WebUtils.Post(
                                    "https://semantic-service.example/api/umkb/getsemantic",
                                    jsonFilter,
                                    "application/json",
                                    120*10_000
                            );
            var semanticResult = JsonConvert.DeserializeObject<SemanticResult>(response.Answer);
            // Without a graph list there is nothing to walk.
            if(semanticResult == null || semanticResult.graph == null){
                return null;
            }
            double? result = null;
            // These hold the indexes of edges touching the source (A) and the target (B), kept for
            // the two-edge search in case no direct edge works.
            HashSet<int> indexesA = new HashSet<int>();
            HashSet<int> indexesB = new HashSet<int>();
            for(int i = 0; i < semanticResult.graph.Count; i++){
                if(semanticResult.graph[i].ida == libidFrom || semanticResult.graph[i].ida == libidTo ||
                    semanticResult.graph[i].idb == libidFrom || semanticResult.graph[i].idb == libidTo){
                    // For an edge leaving the source, route 1 multiplies by value_c and route 2
                    // divides. A value_b that is null or not 1 makes the edge unusable.
                    if(semanticResult.graph[i].ida == libidFrom){
                        indexesA.Add(i);
                        if(semanticResult.graph[i].idb == libidTo){
                            if(semanticResult.graph[i].route == 1){
                                if(semanticResult.graph[i].value_b == 1){
                                    result = value * semanticResult.graph[i].value_c;
                                    break;
                                }
                            }
                            if(semanticResult.graph[i].route == 2){
                                if(semanticResult.graph[i].value_b == 1){
                                    result = value / semanticResult.graph[i].value_c;
                                    break;
                                }
                            }
                            // Any direct edge ends the first scan, usable or not. Later edges are
                            // never indexed, so the two-edge search sees only edges found before
                            // this one.
                            break;
                        }
                    }
                    // For an edge entering the source the rule is mirrored: route 1 divides and
                    // route 2 multiplies.
                    if(semanticResult.graph[i].idb == libidFrom){
                        indexesA.Add(i);
                        if(semanticResult.graph[i].ida == libidTo){
                            if(semanticResult.graph[i].route == 1){
                                if(semanticResult.graph[i].value_b == 1){
                                    result = value / semanticResult.graph[i].value_c;
                                    break;
                                }
                            }
                            if(semanticResult.graph[i].route == 2){
                                if(semanticResult.graph[i].value_b == 1){
                                    result = value * semanticResult.graph[i].value_c;
                                    break;
                                }
                            }
                            break;
                        }
                    }
                    // Edges touching the target are collected here. A direct edge never reaches
                    // this line because the checks above break first.
                    if(semanticResult.graph[i].ida == libidTo || semanticResult.graph[i].idb == libidTo){
                        indexesB.Add(i);
                    }
                    
                }
            }
            // Two-edge search: take the far end of each source edge and of each target edge. When
            // they are the same id M, convert source → M with the first edge and M → target with
            // the second.
            if(result == null){
                foreach(var ai in indexesA){
                    bool flagA = semanticResult.graph[ai].ida == libidFrom;
                    uint idA = flagA ? semanticResult.graph[ai].idb : semanticResult.graph[ai].ida;
                    foreach(var bi in indexesB){
                        bool flagB = semanticResult.graph[bi].ida == libidTo;
                        uint idB = flagB ? semanticResult.graph[bi].idb : semanticResult.graph[bi].ida;
                        // Example: the edges (ida = from, idb = M, route 1, value_c 1000) and (ida
                        // = to, idb = M, route 1, value_c 100) turn 3 into 3000, then 3000 / 100 =
                        // 30.
                        if(idA == idB){
                            // If the first edge is unusable, result stays null, and null passes
                            // through the second step's nullable arithmetic.
                            if(flagA){
                                if(semanticResult.graph[ai].route == 1){
                                    if(semanticResult.graph[ai].value_b == 1){
                                        result = value * semanticResult.graph[ai].value_c;
                                    }
                                }
                                if(semanticResult.graph[ai].route == 2){
                                    if(semanticResult.graph[ai].value_b == 1){
                                        result = value / semanticResult.graph[ai].value_c.Value;
                                    }
                                }
                            }else{
                                if(semanticResult.graph[ai].route == 1){
                                    if(semanticResult.graph[ai].value_b == 1){
                                        result = value / semanticResult.graph[ai].value_c;
                                    }
                                }
                                if(semanticResult.graph[ai].route == 2){
                                    if(semanticResult.graph[ai].value_b == 1){
                                        result = value * semanticResult.graph[ai].value_c;
                                    }
                                }
                            }
                            // The second step runs M → target. Through an edge whose ida is the
                            // target, route 1 divides and route 2 multiplies; through an edge
                            // whose idb is the target, it is the reverse.
                            if(flagB){
                                if(semanticResult.graph[bi].route == 1){
                                    if(semanticResult.graph[bi].value_b == 1){
                                        result = result / semanticResult.graph[bi].value_c;
                                        break;
                                    }
                                }
                                if(semanticResult.graph[bi].route == 2){
                                    if(semanticResult.graph[bi].value_b == 1){
                                        result = result * semanticResult.graph[bi].value_c;
                                        break;
                                    }
                                }
                            }else{
                                if(semanticResult.graph[bi].route == 1){
                                    if(semanticResult.graph[bi].value_b == 1){
                                        result = result * semanticResult.graph[bi].value_c;
                                        break;
                                    }
                                }
                                if(semanticResult.graph[bi].route == 2){
                                    if(semanticResult.graph[bi].value_b == 1){
                                        result = result / semanticResult.graph[bi].value_c;
                                        break;
                                    }
                                }
                            }
                            // This is reached only when the second edge is unusable, and the
                            // partial result is discarded. As on success, the inner loop stops, so
                            // each source edge is paired with at most the first target edge that
                            // shares its far end.
                            result = null;
                            break;
                        }
                    }
                    // The first completed path wins; otherwise the next source edge is tried.
                    if(result != null){
                        break;
                    }
                }
            }
            return result;
        }
    }
}
