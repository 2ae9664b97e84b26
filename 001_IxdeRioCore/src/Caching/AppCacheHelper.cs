/*
 * Stores one XML cache file per application under the user's roaming application-data folder, in a
 * folder named from the entry assembly's company and product attributes. ReadCache and WriteCache
 * move a whole typed cache object through XmlHelper, while AddEntry and DeleteEntry edit the file
 * as XML text. Those two read the text with ReadCacheToXmlString, find one named child of the
 * root, change it and write the whole document back. Each entry point resolves the path with
 * GetCacheFileFullPath, and a null path makes it return without touching disk. A missing file is
 * created holding a new TCache the first time it is read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using IxdeRio.Core.Xml;

namespace IxdeRio.Core.Caching
{
    public static class AppCacheHelper
    {
        /// <summary>
        /// Company from the first AssemblyCompanyAttribute on the entry assembly, or null when it
        /// has none; a null here drops the company folder from the cache path.
        /// </summary>
        static string CompanyName
        {
            get
            {
                string company = null;

                object[] attributes = Assembly.GetEntryAssembly().GetCustomAttributes(typeof(AssemblyCompanyAttribute), false);

                if (attributes != null && attributes.Length > 0)
                {
                    AssemblyCompanyAttribute companyAttribute = attributes[0] as AssemblyCompanyAttribute;

                    if (companyAttribute != null)
                    {
                        company = companyAttribute.Company;
                    }
                }
                
                return company;
            }
        }

        /// <summary>
        /// Product from the first AssemblyProductAttribute on the entry assembly, or null when it
        /// has none.
        /// </summary>
        static string ProductName
        {
            get
            {
                string product = null;

                object[] attributes = Assembly.GetEntryAssembly().GetCustomAttributes(typeof(AssemblyProductAttribute), false);

                if (attributes != null && attributes.Length > 0)
                {
                    AssemblyProductAttribute productAttribute = attributes[0] as AssemblyProductAttribute;

                    if (productAttribute != null)
                    {
                        product = productAttribute.Product;
                    }
                }

                return product;
            }
        }

        public static string CacheFileName
        {
            get
            {
                return "cache.xml";
            }
        }

        static string AppDataFolder
        {
            get
            {
                return Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            }
        }

        /// <summary>
        /// Returns the deserialized cache when the file exists. Otherwise it creates the folder,
        /// saves a new TCache there and returns it. It returns null if the path can't be built, the
        /// folder can't be created or the save reports failure.
        /// </summary>
        public static TCache ReadCache<TCache>()
            where TCache : class, new()
        {
            TCache cache = null;

            string fileName = GetCacheFileFullPath();

            if (fileName == null) return null;

            if (File.Exists(fileName))
            {
                return XmlHelper.LoadXmlEntity<TCache>(fileName);
            }

            // If file doesn't exist create a new empty one and save it
            string folder = Path.GetDirectoryName(fileName);

            if (!Directory.Exists(folder))
            {
                DirectoryInfo folderInfo = null;
                try
                {
                    folderInfo = Directory.CreateDirectory(folder);
                }
                catch
                {
                    folderInfo = null;
                }

                // A folder that cannot be created ends the call with null, so no save is
                // attempted.
                if (folderInfo == null) return null;
            }

            cache = new TCache(); 

            bool saved = XmlHelper.SaveXmlEntity(cache, fileName);
            
            // A cache that could not be persisted is not returned, so callers never get an object
            // that has no file behind it.
            if (!saved) { cache = null; }

            return cache;
        }

        /// <summary>
        /// Returns the raw XML text of the cache file, creating the file first through ReadCache
        /// when it is missing; null means no path or no file could be produced.
        /// </summary>
        public static string ReadCacheToXmlString<TCache>()
            where TCache : class, new()
        {
            string cacheXml = null;
            
            string fileName = GetCacheFileFullPath();

            if (fileName == null) return null;

            if (File.Exists(fileName))
            {
                cacheXml = File.ReadAllText(fileName);
            }
            else
            {
                // If file doesn't exist create a new empty one and save it
                ReadCache<TCache>();
                
                // The file is read back only when ReadCache returns non-null, which is when it
                // found or wrote the file.
                if (ReadCache<TCache>() != null)
                {
                    cacheXml = File.ReadAllText(fileName);
                }
            }

            return cacheXml;
        }

        /// <summary>
        /// Overwrites the cache file with the serialized object; the save result is not passed on.
        /// </summary>
        public static void WriteCache<TCache>(TCache cache)
            where TCache : class, new()
        {
            string fileName = GetCacheFileFullPath();

            if (fileName == null) return;

            XmlHelper.SaveXmlEntity(cache, fileName);
        }

        /// <summary>
        /// Writes the text as given, replacing the whole file; no XML check is made.
        /// </summary>
        public static void WriteCacheFromXmlString(string cacheXml)
        {
            string fileName = GetCacheFileFullPath();

            if (fileName == null) return;

            File.WriteAllText(fileName, cacheXml);
        }

        /// <summary>
        /// Removes the one child of the named collection that matches the entry after
        /// serialization, then rewrites the file. Nothing is written when there is no cache, no
        /// such collection or no match. SingleOrDefault throws if two root children share the
        /// collection name.
        /// </summary>
        public static void DeleteEntry<TEntry, TCache>(string collectionXmlName, TEntry entry)
            where TEntry : class, new()
            where TCache : class, new()
        {
            string cacheXml = ReadCacheToXmlString<TCache>();

            if (cacheXml != null)
            {
                XDocument cacheXDocument = XDocument.Parse(cacheXml);
                XElement collection = cacheXDocument.Root.Elements().Where(e => e.Name.LocalName.Equals(collectionXmlName)).SingleOrDefault();

                XElement itemInCollection;

                if (collection != null && collection.ContainsEntry(entry, out itemInCollection))
                {
                    itemInCollection.Remove();

                    cacheXml = cacheXDocument.ToString();

                    WriteCacheFromXmlString(cacheXml);
                }
            }
        }

        /// <summary>
        /// Appends the serialized entry to the named collection unless an equal element is already
        /// there, so repeated adds leave one copy. A missing collection element is left alone; this
        /// method does not create it.
        /// </summary>
        public static void AddEntry<TEntry, TCache>(string collectionXmlName, TEntry entry)
            where TEntry : class, new()
            where TCache : class, new()
        {
            string cacheXml = ReadCacheToXmlString<TCache>();

            if (cacheXml != null)
            {
                XDocument cacheXDocument = XDocument.Parse(cacheXml);

                XElement collection = cacheXDocument.Root.Elements().Where(e => e.Name.LocalName.Equals(collectionXmlName)).SingleOrDefault();

                if(collection != null)
                {
                    // Any attribute named nil, in any namespace, is removed first so the
                    // collection no longer declares itself empty once it has children.
                    RemoveNilAttribute(collection);

                    XElement itemInCollection;

                    if(!collection.ContainsEntry(entry, out itemInCollection))
                    {
                        itemInCollection = XmlHelper.GetXElementFromEntity<TEntry>(entry);

                        collection.Add(itemInCollection);

                        cacheXml = cacheXDocument.ToString();

                        WriteCacheFromXmlString(cacheXml);
                    }
                }
            }
        }

        /// <summary>
        /// With company C and product P the path is AppData\C\P\cache.xml. Without a company it is
        /// AppData\P\cache.xml. Any exception, including Path.Combine getting a null product,
        /// yields null.
        /// </summary>
        static string GetCacheFileFullPath()
        {
            string fileName = null;

            try
            {
                string company = CompanyName;

                if (company != null)
                {
                    fileName = Path.Combine(AppDataFolder, company, ProductName, CacheFileName);
                }
                else
                {
                    fileName = Path.Combine(AppDataFolder, ProductName, CacheFileName);
                }
            }
            catch
            {
                fileName = null;
            }

            return fileName;
        }

        /// <summary>
        /// Serializes the entry again and compares it against each child with
        /// XmlHelper.AreXElementsEqual, returning the single match through the out parameter.
        /// SingleOrDefault throws if two children are equal to the entry.
        /// </summary>
        static bool ContainsEntry<TEntry>(this XElement collectionElement, TEntry entry, out XElement entryElement)
            where TEntry : class, new()
        {
            entryElement = collectionElement.Elements().Where(e => XmlHelper.AreXElementsEqual(e, XmlHelper.GetXElementFromEntity<TEntry>(entry))).SingleOrDefault();

            return (entryElement != null);
        }

        /// <summary>
        /// Drops a nil marker from a collection element before children are added to it; no other
        /// attributes are changed.
        /// </summary>
        static void RemoveNilAttribute(XElement collection)
        {
            XAttribute nilAttr = collection.Attributes().Where(xAttr => xAttr.Name.LocalName.Equals("nil")).SingleOrDefault();

            if (nilAttr != null)
            {
                nilAttr.Remove();
            }
        }
    }
}
