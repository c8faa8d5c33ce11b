/*
 * Reads and writes files under Unity's persistent data folder, with one class per content form:
 * raw bytes, text, LGData parsed from text, and images held as Texture2D. Every load and save
 * prefixes the relative path with Application.persistentDataPath and keeps the full path in
 * m_path. A load fails without creating anything when the parent folder is missing, while a save
 * creates the folder first. LGFileData sits on LGFileString and converts between LGData and the
 * text content. LGFileImage encodes or decodes its texture according to the file extension.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace SELSALIO.Common.File
{
    public class LGFile : LGObjectUpdate
    {
        // VARIABLES

        protected byte[] m_content;
        protected string m_path;

        // METHODS - STATIC

        // folders
        public static bool deleteDir(string path)
        {
            // The prefix always adds a slash, so the check below always passes. The folder is
            // deleted recursively with all its contents, and the result is false only when the
            // folder does not exist.
            path = Application.persistentDataPath + "/" + path;
            if (path.Contains("/"))
            {
                string dir = path;
                LGApplication.log(dir);
                if (!Directory.Exists(dir))
                {
                    return false;
                }
                Directory.Delete(dir,true);
            }
            return true;
        }

        // METHODS

        // save

        public virtual bool load(string path)
        {
            // path
            path = Application.persistentDataPath + "/" + path;
            // Content is cleared first, so a failed load leaves m_content null rather than the
            // previous file's bytes.
            m_path = path;
            m_content = null;
            // verify directory
            if (m_path.Contains("/"))
            {
                // The parent folder is everything before the last slash. Example: base +
                // "/saves/a.bin" gives base + "/saves".
                int index = m_path.LastIndexOf('/');
                string dir = m_path.Remove(index);
                LGApplication.log(dir);
                if (!Directory.Exists(dir))
                {
                    return false;
                }
            }
            // verify file
            if (System.IO.File.Exists(m_path))
            {
                m_content = System.IO.File.ReadAllBytes(m_path);
            }
            // True only when the file existed and was read.
            return (m_content != null);
        }

        public virtual bool save(string path)
        {
            // path
            path = Application.persistentDataPath + "/" + path;
            m_path = path;
            // verify directory
            if (m_path.Contains("/"))
            {
                int index = m_path.LastIndexOf('/');
                string dir = m_path.Remove(index);
                LGApplication.log(dir);
                if (!Directory.Exists(dir))
                {
                    // Any missing folders on the path, intermediate ones included, are created
                    // before writing.
                    Directory.CreateDirectory(dir);
                }
            }
            // verify file
            System.IO.File.WriteAllBytes(m_path, m_content);
            // m_content must be set by contentSet or an earlier load, because writing null bytes
            // throws. The result only confirms the file now exists; a write error throws rather
            // than returning false.
            return System.IO.File.Exists(path);
        }

        // getters, setters

        public object content()
        {
            return m_content;
        }

        public void contentSet(object content)
        {
            // Anything that is not a byte array is stored as null.
            m_content = content as byte[];
        }
    }

    /// <summary>
    /// Same path and folder rules as LGFile, but reads and writes text through m_contentStr and
    /// leaves m_content untouched.
    /// </summary>
    public class LGFileString : LGFile
    {
        // VARIABLES

        protected string m_contentStr;

        // METHODS - INSTANCE

        public override bool load(string path)
        {
            // path
            path = Application.persistentDataPath + "/" + path;
            m_path = path;
            m_contentStr = null;
            // verify directory
            if (m_path.Contains("/"))
            {
                int index = m_path.LastIndexOf('/');
                string dir = m_path.Remove(index);
                LGApplication.log(dir);
                if (!Directory.Exists(dir))
                {
                    return false;
                }
            }
            // verify file
            if (System.IO.File.Exists(m_path))
            {
                m_contentStr = System.IO.File.ReadAllText(m_path);
            }
            // True only when the file existed and its text was read.
            return (m_contentStr != null);
        }

        public override bool save(string path)
        {
            // path
            path = Application.persistentDataPath + "/" + path;
            m_path = path;
            // verify directory
            if (m_path.Contains("/"))
            {
                int index = m_path.LastIndexOf('/');
                string dir = m_path.Remove(index);
                LGApplication.log(dir);
                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }
            }
            // verify file
            System.IO.File.WriteAllText(m_path, m_contentStr);
            return System.IO.File.Exists(path);
        }

        // getters, setters

        public string contentString()
        {
            return m_contentStr;
        }

        public void contentStringSet(string content)
        {
            m_contentStr = content;
        }
    }

    /// <summary>
    /// Parses the loaded text into LGData, and regenerates the text from LGData before saving.
    /// </summary>
    public class LGFileData : LGFileString
    {
        // VARIABLES

        protected LGData m_contentData;

        // METHODS - INSTANCE

        public override bool load(string path)
        {
            if (!base.load(path))
            {
                return false;
            }
            // A new LGData is built on each successful load, replacing anything stored through
            // contentDataSet.
            m_contentData = new LGData();
            m_contentData.fromString(contentString());
            return true;
        }

        public override bool save(string path)
        {
            // base.save replaces this relative path with the full path.
            m_path = path;
            // m_contentData must be set before saving. The text is regenerated from it each time,
            // so a value given through contentStringSet is overwritten.
            m_contentStr = m_contentData.toString();
            if (!base.save(path))
            {
                return false;
            }
            return true;
        }

        // getters, setters

        public LGData contentData()
        {
            return m_contentData;
        }

        public void contentDataSet(LGData content)
        {
            m_contentData = content;
        }
    }

    /// <summary>
    /// Keeps the decoded texture, and chooses PNG or JPG encoding from the file extension.
    /// </summary>
    public class LGFileImage : LGFile
    {
        // VARIABLES

        protected Texture2D m_image;
        protected string m_format;

        // METHODS - INSTANCE

        public bool isPNG()
        {
            return (m_format == "png");
        }

        public bool isJPG()
        {
            return (m_format == "jpg");
        }

        public void setPNG()
        {
            m_format = "png";
        }

        public void setJPG()
        {
            m_format = "jpg";
        }

        public override bool load(string path)
        {
            // path
            path = Application.persistentDataPath + "/" + path;
            // The format is then taken as the text after the last dot, for example "icon.png"
            // gives png. Matching is case-sensitive, so "PNG" satisfies neither isPNG nor isJPG.
            m_path = path;
            // format
            m_format = path.Split(new char[]{'.'})[path.Split(new char[] { '.' }).Length-1];
            // verify directory
            if (m_path.Contains("/"))
            {
                int index = m_path.LastIndexOf('/');
                string dir = m_path.Remove(index);
                LGApplication.log(dir);
                if (!Directory.Exists(dir))
                {
                    return false;
                }
            }
            // verify file
            if (!System.IO.File.Exists(m_path))
            {
                return false;
            }
            // image load
            m_content = System.IO.File.ReadAllBytes(m_path);
            // The 1x1 size is replaced when LoadImage decodes the bytes. The result below reflects
            // only whether bytes were read, not whether decoding succeeded.
            m_image = new Texture2D(1, 1);
            m_image.LoadImage(m_content);
            return (m_content != null);
        }

        public override bool save(string path)
        {
            // path
            path = Application.persistentDataPath + "/" + path;
            m_path = path;
            // format
            m_format = path.Split(new char[] { '.' })[path.Split(new char[] { '.' }).Length - 1];
            // verify directory
            if (m_path.Contains("/"))
            {
                int index = m_path.LastIndexOf('/');
                string dir = m_path.Remove(index);
                LGApplication.log(dir);
                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }
            }
            // verify file
            if (isPNG())
            {
                // For any other extension m_content keeps its previous bytes, and those are
                // written as they are.
                m_content = m_image.EncodeToPNG();
            }
            else if (isJPG())
            {
                m_content = m_image.EncodeToJPG();
            }
            System.IO.File.WriteAllBytes(m_path, m_content);
            return System.IO.File.Exists(path);
        }

        // getters, setters

        public Texture2D contentImage()
        {
            return m_image;
        }

        public void contentImageSet(Texture2D content)
        {
            m_image = content;
        }
    }
}
