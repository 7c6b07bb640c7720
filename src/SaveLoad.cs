using System.IO;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// Local save files: one XML file per name under Application.persistentDataPath.
/// </summary>
public static class SaveLoad
{
	public static T Load<T>(string _strFileName)
	{
		string strPath = filePath(_strFileName);
		if(!File.Exists(strPath)) return default(T);
		using(StreamReader reader = new StreamReader(strPath))
		{
			return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
		}
	}

	/// <summary>
	/// An existing file is replaced only with _bOverwrite.
	/// </summary>
	public static void Save<T>(T _data, string _strFileName, bool _bOverwrite)
	{
		string strPath = filePath(_strFileName);
		if(!_bOverwrite && File.Exists(strPath)) return;
		using(StreamWriter writer = new StreamWriter(strPath))
		{
			new XmlSerializer(typeof(T)).Serialize(writer, _data);
		}
	}

	static string filePath(string _strFileName)
	{
		return Path.Combine(Application.persistentDataPath, _strFileName + ".xml");
	}
}
