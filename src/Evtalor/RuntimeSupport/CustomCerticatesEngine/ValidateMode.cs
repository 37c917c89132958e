namespace Evtalor.RuntimeSupport.CustomCerticatesEngine
{
    /// <summary>When a server's certificate chain is validated.</summary>
    public enum ValidateMode
    {
        /// <summary>The chain is not validated.</summary>
        Never,

        /// <summary>Every chain is validated.</summary>
        Always,

        /// <summary>Only chains that contain a Microsoft certificate are validated.</summary>
        Microsoft
    }
}
