namespace CydeVo.module
{
    /// <summary>
    /// The card service's reply: type is "success" or "error", content the text to show, result
    /// the data.
    /// </summary>
    public class Message<T>
    {
        public string type { get; set; }
        public string content { get; set; }
        public T result { get; set; }
    }
}
