/*
 * Serializable records for a remote file's id, URL, name, language, MIME type and size, plus a
 * wrapper holding a main image.
 */
using System;

namespace TaltaTia.Remote.Types {
  [System.Serializable]
  public class FileImage {
    public FileData main;
  }
  [System.Serializable]
  public class FileData {
    public long id;
    public string label;
    public string url;
    public string fileId;
    public string filename;
    public string languageCode;
    public string mimeType;
    public long size;
  }
}
