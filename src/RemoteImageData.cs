/*
 * Image metadata: ImageData holds the name, size and description shared by RemoteImageData, which
 * adds pack and ordering fields, and LocalImageData, which adds a file path.
 */
using System;

public class ImageData
{
    public object Description { get; set; }
    public string FileName { get; set; }
    public long ImageFileSize { get; set; }
}

public class RemoteImageData : ImageData
{
    public int Id { get; set; }
    public bool IsActive { get; set; }
    public bool IsPackRepresentative { get; set; }
    public string Name { get; set; }
    public int OrderInPack { get; set; }
    public int PackId { get; set; }
    public DateTime StoredOn { get; set; }
    public long? ThumbnailFileSize { get; set; }
}

public class LocalImageData : ImageData
{
    public string FilePath { get; set; }
}
