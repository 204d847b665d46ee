/*
 * Wraps XmlSerializer to write an object graph to a file or a string, and to read one back from a
 * file, a byte array, a Resources text asset or a string. Overloads without extraTypes pass an
 * empty array, so the serializer knows only the types it can reach from the root type. Apart from
 * GetXmlString, failures are caught: Save returns false and the loaders return null. Exception
 * messages are logged even when logToConsole is off.
 */
using UnityEngine;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using System;

//* This class will save and load serializable objects to and from XML file
public static class XmlStorage 
{
	/// <summary>
	/// Gates only the progress messages; exception messages are logged whether it is set or not.
	/// </summary>
	public static bool logToConsole = false;

    public static bool Save(string filename, object data)
	{
		return Save(filename, data, new Type[0]);
	}
    //* Saves the object graph as XML 1.0 into the given file
    public static bool Save(string filename, object data, Type[] extraTypes)
    {
    	if (logToConsole) Debug.Log ("Processing Xml Serialization to file " + filename);
    	try
        {
            // The serializer is built from the runtime type of data, so an instance of a derived
            // class is written under its own type name. Whoever loads it must pass that type, or
            // list it in extraTypes.
            XmlSerializer serializer = new XmlSerializer (data.GetType(), extraTypes);
            // FileMode.Create replaces any existing file with the new content.
            FileStream stream = new FileStream (filename, FileMode.Create);

            if (stream == null && !stream.CanWrite && logToConsole)
        	{
				Debug.LogError("Error occured creating a new file stream, could not create a writeable file stream.");
				return false;
        	}
        	
            serializer.Serialize(stream,data);
            stream.Close ();

			if (logToConsole) Debug.Log ("Xml Serialization complete.");
			return true;
        }
		catch (Exception ex)
		{
			Debug.Log ("Xml Serialization Failed: " + ex.Message);
			// XmlSerializer usually wraps the underlying cause in an outer exception, so the chain
			// is walked to log the innermost messages as well.
			while (ex.InnerException != null) { 
				ex = ex.InnerException;
				Debug.Log ("Inner Exception: " + ex.Message);
			}
		}
		
		return false;
    }

	public static string GetXmlString(object data)
	{
		return GetXmlString(data, new Type[0]);
	}
	
	public static string GetXmlString(object data, Type[] extraTypes)
	{
		// There is no try block here, so serialization errors reach the caller.
		XmlSerializer serializer = new XmlSerializer(data.GetType(), extraTypes);
		StringWriter tw = new StringWriter();
		serializer.Serialize(tw, data);
		string xmlAsString = tw.ToString();
		
		tw.Close();
		
		return xmlAsString;
	}

    //* loads the XML 1.0 representation of an object graph from a file 
    public static object Load(string filename, Type objectType)
    {
        return Load(filename, objectType, new Type[0]);
    }
    
    public static object Load(string filename, Type objectType, Type[] extraTypes)
    {
        // A missing file returns null without writing any log message.
        if (File.Exists(filename))
        {
        	if (logToConsole) Debug.Log ("Processing Xml Deserialization from file " + filename);
            try
            {
                XmlSerializer serializer = new XmlSerializer (objectType, extraTypes);
                FileStream stream = new FileStream (filename, FileMode.Open);

                object data = serializer.Deserialize(stream);

                stream.Close ();
            
				if (logToConsole) Debug.Log ("Xml Deserialization complete.");
                return data;
            }
            catch (Exception ex)
            {
				Debug.LogError ("Xml Deserialization Failed: " + ex.Message);
				while (ex.InnerException != null) { 
					ex = ex.InnerException;
					Debug.LogError ("Inner Exception: " + ex.Message);
				}
            }
        }
        
        return null;
    }
	
    /// <summary>
    /// Reads the same XML format that Save writes, taking it from bytes already in memory.
    /// </summary>
    public static object Load(byte[] byteData, Type objectType, Type[] extraTypes)
    {
		if (logToConsole) Debug.Log ("Attempting to deserialize from XmlByte data.");
        try
        {
            XmlSerializer serializer = new XmlSerializer (objectType, extraTypes);
			MemoryStream stream = new MemoryStream(byteData);

            object data = serializer.Deserialize(stream);

            stream.Close ();
            
			if (logToConsole) Debug.Log ("Xml Deserialization complete.");
            return data;
        }
        catch (Exception ex)
        {
			Debug.LogError ("Xml Deserialization Failed: " + ex.Message);
			while (ex.InnerException != null) { 
				ex = ex.InnerException;
				Debug.LogError ("Inner Exception: " + ex.Message);
			}
        }
        return null;
    }

	public static object LoadFromResourceBundle(string resourceName, Type objectType)
	{
		return LoadFromResourceBundle(resourceName, objectType, new Type[0]);
	}

	public static object LoadFromResourceBundle(string resourceName, Type objectType, Type[] extraTypes)
	{
		if (logToConsole) Debug.Log ("Processing Xml Deserialization from resource " + resourceName);
		
		// Resources.Load takes a path relative to a Resources folder, without the file extension.
		TextAsset resource = (TextAsset)Resources.Load(resourceName);
		if (resource != null) {
			try
			{
				XmlSerializer serializer = new XmlSerializer (objectType, extraTypes);
				StringReader stringReader = new StringReader(resource.text);
				XmlTextReader reader = new XmlTextReader(stringReader);
				// With no resolver set, the reader does not fetch external DTDs or entities
				// referenced by the text.
				reader.XmlResolver = null;

				object data = serializer.Deserialize(reader);

				reader.Close();
				stringReader.Close();
			
				if (logToConsole) Debug.Log ("Xml Deserialization Complete.");
				return data;
			}
			catch (Exception ex)
			{
				Debug.LogError ("Xml Deserialization Failed: " + ex.Message);
			}
		}
		
		// This is reached both when the resource is not found and after a caught deserialization
		// exception.
		if (logToConsole) Debug.Log ("Xml Deserialization Failed: Could not load resource \"" + resourceName + "\"");
		return null;
	}

	public static object LoadFromString(string xmlString, Type objectType)
    {
        return LoadFromString(xmlString, objectType, new Type[0]);
    }

	public static object LoadFromString(string xmlString, Type objectType, Type[] extraTypes)
    {
		if (logToConsole) Debug.Log ("Attemping to deserialze directly from string...");
        try
        {
            XmlSerializer serializer = new XmlSerializer (objectType, extraTypes);

			StringReader stringReader = new StringReader(xmlString);
			XmlTextReader reader = new XmlTextReader(stringReader);
			// This matches the resource loader: no external resources are resolved while the
			// string is read.
			reader.XmlResolver = null;

			object data = serializer.Deserialize(reader);

			reader.Close();
			stringReader.Close();
			
			if (logToConsole) Debug.Log ("Xml Deserialization Complete.");
			return data;
        }
        catch (Exception ex)
        {
			Debug.LogError ("Xml Deserialization Failed: " + ex.Message);
		}
		
		return null;
    }
}
