namespace SolsaTec.Shared
{
    public class CardDocument
    {
        public string DisplayName { get; set; }
        public string ThumbnailBlob { get; set; }
        public string Url { get; set; }
    }

    public class EnsightResponse
    {
        public string SsoUrl { get; set; }
    }

    /// <summary>
    /// What the server's debug endpoint tells of the signed-in session.
    /// </summary>
    public class SecureViewModel
    {
        public List<KeyValuePair<string, string>> Properties { get; set; } = new();
        public List<KeyValuePair<string, string>> Claims { get; set; } = new();
    }
}
