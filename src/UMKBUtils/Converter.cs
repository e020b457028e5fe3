/*
 * Copies external alerts into UMKBRequests.Alert with a "UMKB:" message prefix, and splits packed
 * numeric ids into the lib number and the local id held by Libids. There are two packings. A BigId
 * is lib × 10,000,000 + id, while a ULongId is id × 10,000 + lib, so the two put lib at opposite
 * ends of the number.
 */
using UMKBRequests;
using UMKBRequests.Models.API.Codes;
using System.Collections.Generic;

namespace UMKBUtils{
    public static class Converter{
        /// <summary>
        /// This is the BigId divisor. A uint tops out at 4,294,967,295, so the lib part of a BigId
        /// is at most 429 and its id part is below 10,000,000.
        /// </summary>
        const int DifBigID = 10000000;
        /// <summary>
        /// This is the ULongId divisor, where the low four decimal digits hold lib. For example,
        /// 1230190 gives id 123 and lib 190.
        /// </summary>
        const int DifULongID = 10_000;
        public static UMKBRequests.Alert ToUMKBAlert(UMKBRequests.Models.API.Semantic.Alert alert){
            if(alert == null)return null;
            // A null message becomes just "UMKB:", because string concatenation treats null as
            // empty.
            return new UMKBRequests.Alert{
                code=alert.code.ToString(),
                sticky=alert.sticky,
                title=alert.title,
                level = alert.level,
                message = "UMKB:" + alert.message
            };
        }
        /// <summary>
        /// Passing an alert that has already been converted adds the prefix again, giving
        /// "UMKB:UMKB:...".
        /// </summary>
        public static UMKBRequests.Alert ConvertAlert(UMKBRequests.Alert alert){
            if(alert == null)return null;
            return new UMKBRequests.Alert{
                code=alert.code.ToString(),
                sticky=alert.sticky,
                title=alert.title,
                level = alert.level,
                message = "UMKB:" + alert.message
            };
        }
        /// <summary>
        /// For example, "1900000123" gives lib 190 and id 123. Text that is not a uint, including
        /// null and negative numbers, yields null.
        /// </summary>
        public static Libids FromBigId(string BigId){
            if(uint.TryParse(BigId, out uint bigid)){
                return new Libids{
                    id = bigid % DifBigID,
                    lib = (ushort)(bigid / DifBigID)
                };
            }
            return null;
        }
        public static Libids FromBigId(uint BigId){
            return new Libids{
                    id = BigId % DifBigID,
                    lib = (ushort)(BigId / DifBigID)
                };
        }
        /// <summary>
        /// Unparseable entries are dropped, so output positions need not match input positions.
        /// </summary>
        public static List<Libids> FromBigId(IEnumerable<string> BigIds){
            List<Libids> ids = new List<Libids>();
            foreach(var str in BigIds){
                if(uint.TryParse(str, out uint bigid)){
                    ids.Add(new Libids{
                        id = bigid % DifBigID,
                        lib = (ushort)(bigid / DifBigID)
                    });
                }
            }
            return ids;
        }
        /// <summary>
        /// Keeps a null in place of each unparseable entry, so the i-th result always belongs to
        /// the i-th input.
        /// </summary>
        public static List<Libids> FromBigIdСongruence(IEnumerable<string> BigIds){
            List<Libids> ids = new List<Libids>();
            foreach(var str in BigIds){
                if(uint.TryParse(str, out uint bigid)){
                    ids.Add(new Libids{
                        id = bigid % DifBigID,
                        lib = (ushort)(bigid / DifBigID)
                    });
                }else{
                    ids.Add(null);
                }
            }
            return ids;
        }
        public static Libids FromULongId(string ULongId){
            if(ulong.TryParse(ULongId, out ulong bigid)){
                return new Libids{
                    id = (uint)(bigid/DifULongID),
                    lib = (ushort)(bigid % DifULongID)
                };
            }
            return null;
        }
        public static Libids FromULongId(ulong ULongId){
            return new Libids{
                    id = (uint)(ULongId/DifULongID),
                    lib = (ushort)(ULongId % DifULongID)
                };
        }
    }
}
