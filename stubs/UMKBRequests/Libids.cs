// Stand-in for UMKBRequests.Models.API.Codes.Libids: an id within a library, as UMKBUtils.Converter splits it.
namespace UMKBRequests.Models.API.Codes{
    public class Libids{
        public uint id { get; set; }
        public ushort lib { get; set; }
    }
}
