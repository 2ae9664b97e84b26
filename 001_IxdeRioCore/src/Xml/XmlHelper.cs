using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security;
using System.Security.AccessControl;
using System.Security.Permissions;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace IxdeRio.Core.Xml
{
	/// <summary>
	/// Helper methods for serializing and deserializing XML documents.
	/// </summary>
	public class XmlHelper
	{
		/// <summary>
		/// Deserializes an entity from xml binary data.
		/// </summary>
		/// <typeparam name="T">The type of the entity.</typeparam>
		/// <param name="data">The binary xml data.</param>
		/// <returns>The found entity.</returns>
		public static T DeserializeEntity<T>(byte[] data) where T : class, new()
		{
			// Stays null when the root element does not match T and CanDeserialize is false.
			T entity = null;
			using (MemoryStream memoryStream = new MemoryStream(data))
			{
				XmlReaderSettings xmlReaderSettings = new XmlReaderSettings();
				// Auto lets the reader accept fragments as well as full documents.
				xmlReaderSettings.ConformanceLevel = ConformanceLevel.Auto;
				xmlReaderSettings.ValidationType = ValidationType.Schema;
				// DTDs are prohibited and there is no resolver, so a document with a DOCTYPE
				// throws and external resources are never loaded.
				xmlReaderSettings.DtdProcessing = DtdProcessing.Prohibit;
				xmlReaderSettings.XmlResolver = null;
				using (XmlReader xmlReader = XmlReader.Create(memoryStream, xmlReaderSettings))
				{
					XmlSerializer entityXmlSerializer = new XmlSerializer(typeof(T));
					if (entityXmlSerializer.CanDeserialize(xmlReader))
					{
						// Malformed content throws here; LoadXmlEntity turns that into null.
						entity = entityXmlSerializer.Deserialize(xmlReader) as T;
					}
				}
			}

			return entity;
		}

		/// <summary>
		/// Serializes an entity to xml binary data.
		/// </summary>
		/// <typeparam name="T">The type of the entity.</typeparam>
		/// <param name="entity">The object to be serialized.</param>
		/// <returns>The serialized data.</returns>
		public static byte[] SerializeEntity<T>(T entity) where T : class, new()
		{
			byte[] serializedEntity = null;

			using (MemoryStream memoryStream = new MemoryStream())
			{
				XmlWriterSettings xmlWriterSettings = new XmlWriterSettings();
				xmlWriterSettings.Indent = true;
				xmlWriterSettings.NewLineChars = System.Environment.NewLine;
				// Newlines inside values are written as character references, so they survive a
				// round trip.
				xmlWriterSettings.NewLineHandling = NewLineHandling.Entitize;
				xmlWriterSettings.NewLineOnAttributes = true;

				using (XmlWriter xmlWriter = XmlWriter.Create(memoryStream, xmlWriterSettings))
				{
					XmlSerializer xmlSerializer = new XmlSerializer(typeof(T));
					xmlSerializer.Serialize(xmlWriter, entity);
					memoryStream.Seek(0, SeekOrigin.Begin);
					serializedEntity = new byte[memoryStream.Length];
					memoryStream.Read(serializedEntity, 0, (int)memoryStream.Length);
				}
			}

			return serializedEntity;
		}

		/// <summary>
		/// Loads an entity from a xml file.
		/// </summary>
		/// <typeparam name="T">The type of the entity.</typeparam>
		/// <param name="sourcePath">The file source file path.</param>
		/// <returns>The loaded entity, or null if the file is not readable or the file format is not the expected one.</returns>
		public static T LoadXmlEntity<T>(string sourcePath) where T : class, new()
		{
			T entity = null;
			// A denied permission and a failing read or parse both give null, so callers cannot
			// tell them apart.
			if (XmlHelper.CanAccessFile(sourcePath, FileIOPermissionAccess.Read))
			{
				try
				{
					byte[] binaryFile = File.ReadAllBytes(sourcePath);
					entity = XmlHelper.DeserializeEntity<T>(binaryFile);
				}
				catch
				{
					entity = null;
				}
			}
			else
			{
				entity = null;
			}

			return entity;
		}

		/// <summary>
		/// Saves an entity to a xml file.
		/// </summary>
		/// <typeparam name="T">The type of the entity.</typeparam>
		/// <param name="entity">The entity to be saved.</param>
		/// <param name="destinationPath">The file destination path.</param>
		/// <returns>True if the file is successfully saved to disk; otherwise false.</returns>
		public static bool SaveXmlEntity<T>(T entity, string destinationPath) where T : class, new()
		{
			bool savedSuccessfully = false;
			// Only the permission demand is turned into false; exceptions from serializing or
			// writing reach the caller.
			if (XmlHelper.CanAccessFile(destinationPath, FileIOPermissionAccess.Write))
			{
				byte[] binaryXmlFile = XmlHelper.SerializeEntity<T>(entity);
				File.WriteAllBytes(destinationPath, binaryXmlFile);
				savedSuccessfully = true;
			}
			else
			{
				savedSuccessfully = false;
			}
			return savedSuccessfully;
		}

		/// <summary>
		/// Gets an XElement from entity.
		/// </summary>
		/// <typeparam name="T">The type of the entity.</typeparam>
		/// <param name="entity">The entity.</param>
		/// <returns>An XElement corresponding to the entity.</returns>
		public static XElement GetXElementFromEntity<T>(T entity) where T : class, new()
		{
			XElement entityElement = null;
			XmlWriterSettings xmlWriterSettings = new XmlWriterSettings();
			xmlWriterSettings.Indent = true;
			xmlWriterSettings.NewLineChars = System.Environment.NewLine;
			xmlWriterSettings.NewLineHandling = NewLineHandling.Entitize;
			xmlWriterSettings.NewLineOnAttributes = true;

			using (MemoryStream memoryStream = new MemoryStream())
			{
				using (XmlWriter xmlWriter = XmlWriter.Create(memoryStream, xmlWriterSettings))
				{
					XmlSerializer xmlSerializer = new XmlSerializer(typeof(T));
					xmlSerializer.Serialize(xmlWriter, entity);
					memoryStream.Seek(0, SeekOrigin.Begin);
					XElement xmlFile = XElement.Load(memoryStream);
					// A new root is built from the local name alone, dropping its namespace and
					// the xmlns declarations XmlSerializer adds.
					entityElement = new XElement(xmlFile.Name.LocalName);
					List<XAttribute> attributes = new List<XAttribute>();
					foreach (XAttribute attribute in xmlFile.Attributes())
					{
						if (!attribute.IsNamespaceDeclaration)
						{
							attributes.Add(attribute);
						}
					}

					if (attributes.Count > 0)
					{
						entityElement.ReplaceAttributes(attributes.ToArray());
					}
					// Nodes that already have a parent are copied when added, so the loaded tree
					// is left intact.
					entityElement.Add(xmlFile.Nodes());
				}
			}
			return entityElement;
		}

		/// <summary>
		/// Determines whether the specified XElement object and the current XElement object are equal.
		/// </summary>
		/// <param name="element1">The first element to be evaluated.</param>
		/// <param name="element2">The second element to be evaluated.</param>
		/// <returns>True if the specified XElement object and the current XElement object are equal; otherwise, false.</returns>
		public static bool AreXElementsEqual(XElement element1, XElement element2)
		{
			// Attributes are compared by local name and value, ignoring order and namespace.
			// Element names are not compared. Value is the text of all descendants, so
			// <a><b>x</b></a> equals <a>x</a>.
			bool areEqual = true;
			List<XAttribute> element1Attributes = new List<XAttribute>();
			List<XAttribute> element2Attributes = new List<XAttribute>();
			foreach (XAttribute attribute in element1.Attributes())
			{
				element1Attributes.Add(attribute);
			}

			string value1 = element1.Value;
			foreach (XAttribute attribute in element2.Attributes())
			{
				element2Attributes.Add(attribute);
			}
			string value2 = element2.Value;

			foreach (XAttribute attribute in element1Attributes)
			{
				if (element2Attributes.Find(a => a.Name.LocalName.Equals(attribute.Name.LocalName) && a.Value.Equals(attribute.Value)) == null)
				{
					areEqual = false;
					break;
				}
			}

			if (areEqual)
			{
				// The count check catches element2 having extra attributes that the loop above
				// cannot see.
				areEqual = element1Attributes.Count == element2Attributes.Count && value1.Equals(value2);
			}

			return areEqual;
		}

		/// <summary>
		/// Determines if the executing application can access a file path.
		/// </summary>
		/// <param name="path">The file path.</param>
		/// <param name="permissionAccess">The permission access required.</param>
		/// <returns>True if the executing library have the permissions to access a file; otherwise, false.</returns>
		public static bool CanAccessFile(string path, FileIOPermissionAccess permissionAccess)
		{
			try
			{
				// This is a code-access demand. Under full trust it passes, so true says nothing
				// about the file existing or being readable. A malformed path throws and gives
				// false.
				FileIOPermission permission = new FileIOPermission(permissionAccess, path);
				permission.Demand();

				return true;
			}
			catch
			{
				return false;
			}
		}
	}
}
