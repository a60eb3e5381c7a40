namespace Wcct.Infrastructure
{
    public enum IndicationCategory
    {
        Info,
        Warning,
        Error
    }

    /// <summary>
    /// One notice shown in the tray.
    /// </summary>
    public class Indication
    {
        public IndicationCategory Category { get; set; }

        public string Title { get; set; }

        public string Content { get; set; }
    }
}
