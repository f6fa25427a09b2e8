namespace LocksmithCore
{
    /// <summary>
    /// EntropyConfig
    /// </summary>
    /// <remarks>
    /// The entropy of the DPAPI protection, as the machine's configuration keeps it in XML.
    /// </remarks>
    public class EntropyConfig
    {
        public byte[] Entropy { get; set; }
    }
}
