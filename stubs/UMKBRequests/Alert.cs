// Stand-in for the alert classes of UMKBRequests: the fields that UMKBUtils.Converter copies.
namespace UMKBRequests{
    public class Alert{
        public string code { get; set; }
        public bool sticky { get; set; }
        public string title { get; set; }
        public string level { get; set; }
        public string message { get; set; }
    }
}

namespace UMKBRequests.Models.API.Semantic{
    public class Alert{
        public int code { get; set; }
        public bool sticky { get; set; }
        public string title { get; set; }
        public string level { get; set; }
        public string message { get; set; }
    }
}
