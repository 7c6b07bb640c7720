/*
 * Saves and loads XML-serialized data as named cloud developer strings, falling back to the local
 * SaveLoad store when the service is not ready or the cloud value is unset or empty. MergeAndSave
 * loads the cloud copy, merges it into local data through IMergeable, always writes the result
 * locally and uploads it when the merge or the caller asks. Cloud events resolve conflicts on the
 * "PlayerProfile" entry and pass the result to PlayerProfile.pasteData; names saved with override
 * skip merging once so the local value wins.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

public static class GameCircleSaveLoad
{
	/// <summary>
	/// Lazily fetched map; the sync event handlers are attached when it is first obtained.
	/// </summary>
	private static AGSGameDataMap s_gameData;
	/// <summary>
	/// Names whose last Save used override; on the next conflict for that name the local value is
	/// kept unmerged and the name removed.
	/// </summary>
	private static List<string> m_liStrOverride = new List<string>();

	private static AGSGameDataMap gameData
	{       
		get
		{
			if (s_gameData == null)
			{
				s_gameData = AGSWhispersyncClient.GetGameData();
				// If GetGameData returns null nothing is cached or subscribed, so the next access
				// tries again.
				if (s_gameData != null)
				{
					AGSWhispersyncClient.OnSyncFailedEvent += synchFailCallback;
					AGSWhispersyncClient.OnDataUploadedToCloudEvent += uploadedToCloud;
					AGSWhispersyncClient.OnNewCloudDataEvent += onNewCloudData;
					AGSWhispersyncClient.OnFirstSynchronizeEvent += synchronizeSession;
				}
			}
			return s_gameData;
		}
	}
	
	#region GAMECIRCLE CALLBACK
	private static void synchFailCallback()
	{
		Debug.Log("===== Sync Failed! Error: " + AGSWhispersyncClient.failReason + "=====");
	}
	
	private static void uploadedToCloud()
	{
		Debug.Log("===== Uploaded Data To Cloud! =====");
	}
	
	private static void onNewCloudData()
	{
		// New cloud data and the first sync both resolve a PlayerProfile conflict the same way.
		mergeLocalAndCloud<SaveDataPlayer>("PlayerProfile", PlayerProfile.pasteData);
	}

	private static void synchronizeSession()
	{
		mergeLocalAndCloud<SaveDataPlayer>("PlayerProfile", PlayerProfile.pasteData);
	}
	#endregion
		
	#region SAVE LOAD
	public static void Save<T>(T _saveData, string _strFileName, bool _bOverride = false)
	{
		if(AGSClient.IsServiceReady())
		{
			using(AGSSyncableDeveloperString dataObject = gameData.getDeveloperString(_strFileName))
			{
				string serializedString = serializeToString<T>(_saveData);
				dataObject.setValue(serializedString);
				
				// Marking resolved and recording the name makes the next conflict keep this value
				// instead of merging.
				if(_bOverride)
				{
					dataObject.markAsResolved();
					m_liStrOverride.Add(_strFileName);
				}
			}
		}
		else Debug.Log("===== Trying To Save To Cloud, But Service Is Not Ready =====");
	}
	
	public static void Load<T>(string _strFileName, DelegatePostLoad<T> _delPostLoad)
	{	
		T loadedData;
		if(AGSClient.IsServiceReady())
		{	
			string[] arrayStrKeys = new string[gameData.getDeveloperStringKeys().Count];
			gameData.getDeveloperStringKeys().CopyTo(arrayStrKeys);
			
			using(AGSSyncableDeveloperString dataObject =  gameData.getDeveloperString(_strFileName))
			{
				if(dataObject.isSet() == false)
				{
					Debug.Log("===== Cloud Data not set! Loading from Local =====");
					loadedData = SaveLoad.Load<T>(_strFileName);
				}
				else
				{
					string cloudSaveData = dataObject.getCloudValue();
					// A literal "Null" value is treated like an empty one and sends the load to
					// the local store.
					if(string.IsNullOrEmpty(cloudSaveData) || cloudSaveData == "Null")
					{
						Debug.Log("===== Cloud Data is empty! Loading from Local =====");
						Debug.Log("===== Cloud Data Content: \"" + cloudSaveData + "\"=====");
						loadedData = SaveLoad.Load<T>(_strFileName);
					}
					else
					{
						Debug.Log(cloudSaveData);
						loadedData = deserializeFromString<T>(cloudSaveData);
					}
				}
			}
		}
		else
		{
			Debug.Log("===== Service Not Ready! Loading From Local =====");
			loadedData = SaveLoad.Load<T>(_strFileName);
		}
		// The callback runs synchronously on every path, so the data is delivered before Load
		// returns; a deserialization exception skips it.
		_delPostLoad(loadedData);
	}
	#endregion
	
	private static void mergeLocalAndCloud<T>(string _strName, DelAfterMerge<T> _delAfterMerge) where T : class
	{
		// Read before the conflict check, so a name stays in the list until a conflict actually
		// occurs.
		bool bOverride = m_liStrOverride.Contains(_strName);
		using AGSSyncableDeveloperString mergeData = gameData.getDeveloperString(_strName);
		if(mergeData.isSet() && mergeData.inConflict())
		{
			T localData = deserializeFromString<T>(mergeData.getValue());
			T cloudData = deserializeFromString<T>(mergeData.getCloudValue());
			// Local data is the default result, so it wins when T does not implement IMergeable.
			T mergedData = localData;

			if(bOverride)
			{
				m_liStrOverride.Remove(_strName);
			}
			else
			{
			   	IMergeable<T> mergeLocalData = localData as IMergeable<T>;
		       	if(mergeLocalData != null)
		       	{
		       		bool bForceSync = false;
					// The force-sync flag returned by the merge is not used on this path.
					mergedData = mergeLocalData.mergeData(cloudData, ref bForceSync);
		       	}
		    }

			// Writes the merged value, clears the conflict, then hands the data to the caller.
			mergeData.setValue(serializeToString<T>(mergedData));
			mergeData.markAsResolved();
			_delAfterMerge(mergedData);
		}
	}
	
	#region HELP_FUNCTIONS
	private static T deserializeFromString<T>(string _strData)
	{
		StringReader reader = new StringReader(_strData);
		XmlReaderSettings settings = new XmlReaderSettings();
		// Rejects documents with a DTD and resolves no external resources while reading.
		settings.ProhibitDtd = true;
		settings.XmlResolver = null;
		XmlSerializer serializer = new XmlSerializer(typeof(T));
		return (T)serializer.Deserialize(XmlReader.Create(reader, settings));
	}
	
	private static string serializeToString<T>(T data)
	{
	    StringWriter writer = new StringWriter();
	    XmlSerializer serializer = new XmlSerializer(typeof(T));
	    serializer.Serialize(writer, data);
	    return writer.ToString();
	}
	#endregion
	
	/// <summary>
	/// Does all its work in the constructor: Load calls mergeAndSave synchronously, so merging and
	/// saving finish before construction returns.
	/// </summary>
	public class MergeHelper<T>
	{
		string m_strName;
		bool m_bForceSync;
		DelAfterMerge<T> m_delAfterMerge;
		T m_localData;

		public MergeHelper(T _localData, string _strName, bool _bForceSync, DelAfterMerge<T> _delAfterMerge)
		{
			m_strName = _strName;
			m_bForceSync = _bForceSync;
			m_delAfterMerge = _delAfterMerge;
			m_localData = _localData;
			GameCircleSaveLoad.Load<T>(_strName, mergeAndSave);
		}

		void mergeAndSave(T _cloudData)
		{
			T data;
			IMergeable<T> mergeableLocalData = m_localData as IMergeable<T>;
			bool bResolveAchieved = false;			
			if(mergeableLocalData != null)
			{
				// The merge sets bResolveAchieved to request a cloud upload.
				data = mergeableLocalData.mergeData(_cloudData, ref bResolveAchieved);
			}
			else
			{
				Debug.Log("???????????LOCAL DATA IS NULL???????????");
				// Reached whenever local data is not IMergeable, including null; if T implements
				// IMergeable its default data is used, otherwise the local value, and the cloud
				// copy is ignored either way.
				mergeableLocalData = typeof(IMergeable<T>).IsAssignableFrom(typeof(T)) ? (IMergeable<T>)System.Activator.CreateInstance<T>() : null;
				data = mergeableLocalData != null ? mergeableLocalData.getDefaultData() : m_localData;
			}
			
			if(bResolveAchieved || m_bForceSync)
			{
				// Uploaded without override, so a later conflict for this name still merges.
				GameCircleSaveLoad.Save<T>(data, m_strName, false);
			}
			Debug.Log("=====Save the File Localy=====");
			// The local file is written on every path, whether or not the cloud was updated.
			SaveLoad.Save<T>(data, m_strName, true);
			if(m_delAfterMerge != null) m_delAfterMerge(data);
		}
	}
	
	/// <summary>
	/// Loads under one name and writes to another local file; when the cloud has no value, Load
	/// reads the local file of the first name instead.
	/// </summary>
	private class CloudToLocalHelper<T>
	{
		string m_strFileName;
		
		public CloudToLocalHelper(string _strName, string _strFileName)
		{
			m_strFileName = _strFileName;
			Debug.Log("=====Copy Cloud Data to Local File=====");
			GameCircleSaveLoad.Load<T>(_strName, saveToFile);
		}
		
		void saveToFile(T _cloudData)
		{
			SaveLoad.Save<T>(_cloudData, m_strFileName, true);
		}
	}
		
	public delegate void DelegatePostLoad<T>(T _loadedData);
	public delegate void DelAfterMerge<T>(T _mergedData);
	
	public static void MergeAndSave<T>(T _localData, string _strFileName, DelAfterMerge<T> _delAfterMerge = null, bool _bForceSync = false)
	{
		new MergeHelper<T>(_localData, _strFileName, _bForceSync, _delAfterMerge);
	}
	
	public static void SaveCloudToLocalFile<T>(string _strSaveName, string _strFileName)
	{
		new CloudToLocalHelper<T>(_strSaveName, _strFileName);
	}

	/// <summary>
	/// Replaces the stored data by an override save; when the service is not ready only a log line
	/// results.
	/// </summary>
	public static void Delete<T>(T _newData, string _strFileName)
	{
		Save(_newData, _strFileName, true);
	}
}
