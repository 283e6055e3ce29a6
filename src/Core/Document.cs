/*
 * Stores named elements, each a class name plus a string property map, in a list that is written
 * to and read from XML, with a private name index for uniqueness and lookup. Add and Remove keep
 * the list and the index in step and raise events for listeners. Serialize renames any existing
 * file with a timestamp suffix before writing. Deserialize loads into a temporary Document and
 * re-adds its elements through Add, so the index is rebuilt and the events fire.
 */
namespace BRADANIX.Core
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using System.Xml;
    using System.Xml.Serialization;
    using System.IO;

    using BRADANIX.Library;

    public class DocumentElement
    {
        [XmlElement("Name")]
        public string Name;

        [XmlElement("ClassName")]
        public string ClassName;

        [XmlElement("PropertyList")]
        public SerializableDictionary<string, string> PropertyList;

        public DocumentElement()
        {
            PropertyList = new SerializableDictionary<string, string>();
        }

        /// <summary>
        /// Copies the entries into a new dictionary, so changing properties of the copy leaves the
        /// source unchanged.
        /// </summary>
        public DocumentElement(DocumentElement value)
        {
            Name = value.Name;
            ClassName = value.ClassName;
            PropertyList = new SerializableDictionary<string, string>();
            foreach (var keyValue in value.PropertyList)
            {
                PropertyList[keyValue.Key] = keyValue.Value;
            }
        }

        public string GetProperty(string name)
        {
            if (!PropertyList.ContainsKey(name)) return null;
            return PropertyList[name];
        }

        public string GetProperty(string name, string defaultValue)
        {
            if (!PropertyList.ContainsKey(name)) return defaultValue;
            return PropertyList[name];
        }

        /// <summary>
        /// Reading a missing name yields null; assigning adds the name or overwrites its value.
        /// </summary>
        public string this[string name]
        {
            get
            {
                if (!PropertyList.ContainsKey(name)) return null;
                return PropertyList[name];
            }

            set
            {
                PropertyList[name] = value;
            }
        }
    }

    [XmlRoot("Document")]
    public class Document
    {
        [XmlElement("ObjectList")]
        public List<DocumentElement> ObjectList;

        [XmlIgnore]
        private SerializableDictionary<string, DocumentElement> ObjectMap;

        /// <summary>
        /// Public so XmlSerializer saves and restores it, keeping generated names distinct across
        /// sessions.
        /// </summary>
        public int IdentityCounter;

        public Document()
        {
            ObjectList = new List<DocumentElement>();
            ObjectMap = new SerializableDictionary<string, DocumentElement>();
        }

        public delegate void DocumentHandler(Document sender, DocumentElement element, int index);
        public event DocumentHandler OnAfterAdd;
        public event DocumentHandler OnBeforeRemove;
        public event DocumentHandler OnUpdate;

        public int CreateIdentity()
        {
            return ++IdentityCounter;
        }

        /// <summary>
        /// Advances the counter until baseName plus the number is unused. With the counter at 4 and
        /// "Node5" taken, it returns "Node6" and leaves the counter at 6.
        /// </summary>
        public string IdentityName(string baseName)
        {
            string name;
            do
            {
                name = baseName + CreateIdentity();
            } while (ObjectMap.ContainsKey(name));
            return name;
        }

        public void Add(DocumentElement element)
        {
            // Throws on a duplicate or null Name, before the element is appended to the list.
            ObjectMap.Add(element.Name, element);
            ObjectList.Add(element);

            // Passes the list count after appending, so the first element added reports 1.
            if(OnAfterAdd != null) OnAfterAdd(this, element, ObjectList.Count);
        }

        public void Remove(DocumentElement element)
        {
            int index = Find(element);

            // Raised even when the element is not in the list, with index -1.
            if(OnBeforeRemove != null) OnBeforeRemove(this, element, index);
            
            // The name entry is removed only when the element was actually in the list.
            if (ObjectList.Remove(element)) ObjectMap.Remove(element.Name);
        }

        public int Find(DocumentElement element)
        {
            int index = 0;
            foreach (DocumentElement e in ObjectList)
            {
                // Compares references, so an equal-looking copy made with the copy constructor is
                // not found.
                if (e == element) return index;
                index++;
            }

            return -1;
        }

        public void Serialize(string documentFileName)
        {
            try
            {
                if (File.Exists(documentFileName))
                {
                    // Suffix such as ".20240131213005", on the 24-hour clock.
                    string stringDateCode = ".";
                    DateTime dateTime = DateTime.Now;
                    stringDateCode += dateTime.ToString("yyyy");
                    stringDateCode += dateTime.ToString("MM");
                    stringDateCode += dateTime.ToString("dd");
                    stringDateCode += dateTime.ToString("HH");
                    stringDateCode += dateTime.ToString("mm");
                    stringDateCode += dateTime.ToString("ss");
                    // If the rename throws, for example because a backup with the same second
                    // already exists, the error is logged and the file is then overwritten by
                    // FileMode.Create.
                    File.Move(documentFileName, documentFileName + stringDateCode);
                }
            }
            catch (Exception e)
            {
                Log.Write(e);
            }
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(Document));
            using (FileStream fs = new FileStream(documentFileName, FileMode.Create))
            {
                xmlSerializer.Serialize(fs, this);
            }
        }

        public Document Deserialize(string documentFileName)
        {
            try
            {
                XmlSerializer xmlSerializer = new XmlSerializer(typeof(Document));
                using (FileStream fs = new FileStream(documentFileName, FileMode.Open))
                {
                    Document document = (Document)xmlSerializer.Deserialize(fs);

                    // Adds the loaded elements into this instance, which is returned.
                    foreach(var element in document.ObjectList)
                    {
                        Add(element);
                    }
                    // Restored after adding, since Add does not touch the counter.
                    IdentityCounter = document.IdentityCounter;

                    return this;
                }
            }
            catch(Exception e)
            {
                BRADANIX.Library.Log.Write(e);
                // Any failure returns a new empty Document rather than this, so callers must use
                // the returned value. This covers a missing file, bad XML, or a duplicate name
                // thrown by Add. Elements already added to this stay there.
                return new Document();
            }
        }
    }
}
