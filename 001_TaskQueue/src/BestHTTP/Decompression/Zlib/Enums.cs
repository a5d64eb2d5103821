namespace BestHTTP.Decompression.Zlib
{
    /// <summary>
    ///     ZlibStreamFlavors
    /// </summary>
    internal enum ZlibStreamFlavor : int { ZLIB = 1950, DEFLATE = 1951, GZIP = 1952 }

    internal enum BlockState { NeedMore = 0, BlockDone, FinishStarted, FinishDone }

    internal enum DeflateFlavor { Store, Fast, Slow }

    /// <summary>
    ///     The compression strategy to be used when compressing data.
    /// </summary>
    public enum CompressionStrategy
    {
        Default = 0,

        Filtered = 1,

        HuffmanOnly = 2
    }

    /// <summary>
    ///     FlushType
    /// </summary>
    public enum FlushType
    {
        None = 0,

        Partial,

        Sync,

        Full,

        Finish
    }

    /// <summary>
    ///     CompressionMode
    /// </summary>
    public enum CompressionMode { Compress = 0, Decompress = 1 }
}
