// Stand-in for Amazon GameCircle (sign-in and Whispersync cloud saves), keeping the cloud in memory:
// the members that src/ calls, and DeliverFromOtherDevice for a value written on another device.
using System;
using System.Collections.Generic;

public static class AGSClient
{
	static bool s_bReady;

	// Ready as on a signed-in device, when the game asks for Whispersync.
	public static void Init(bool _bSupportsWhispersync) { s_bReady = _bSupportsWhispersync; }
	public static bool IsServiceReady() => s_bReady;
}

public static class AGSWhispersyncClient
{
	static readonly AGSGameDataMap s_gameData = new AGSGameDataMap();
	static bool s_bSynchronized;
	public static string failReason;
	public static event Action OnSyncFailedEvent, OnDataUploadedToCloudEvent, OnNewCloudDataEvent, OnFirstSynchronizeEvent;

	public static AGSGameDataMap GetGameData() => AGSClient.IsServiceReady() ? s_gameData : null;

	internal static void Uploaded() => OnDataUploadedToCloudEvent?.Invoke();

	// A delivery with a fail reason does not arrive.
	public static void DeliverFromOtherDevice(string _strName, string _strValue, string _strFailReason = null)
	{
		if (_strFailReason != null)
		{
			failReason = _strFailReason;
			OnSyncFailedEvent?.Invoke();
			return;
		}
		s_gameData.getDeveloperString(_strName).m_strCloud = _strValue;
		Action synchronized = s_bSynchronized ? OnNewCloudDataEvent : OnFirstSynchronizeEvent;
		s_bSynchronized = true;
		synchronized?.Invoke();
	}
}

public class AGSGameDataMap
{
	readonly Dictionary<string, AGSSyncableDeveloperString> m_dictStrings = new Dictionary<string, AGSSyncableDeveloperString>();

	public AGSSyncableDeveloperString getDeveloperString(string _strName)
	{
		if (!m_dictStrings.TryGetValue(_strName, out AGSSyncableDeveloperString value)) m_dictStrings[_strName] = value = new AGSSyncableDeveloperString();
		return value;
	}

	public List<string> getDeveloperStringKeys() => new List<string>(m_dictStrings.Keys);
}

public class AGSSyncableDeveloperString : IDisposable
{
	string m_strLocal;
	internal string m_strCloud;

	public void setValue(string _strValue)
	{
		bool bConflict = inConflict();
		m_strLocal = _strValue;
		if (!bConflict) markAsResolved();
	}

	public string getValue() => m_strLocal;
	public string getCloudValue() => m_strCloud;
	public bool isSet() => m_strLocal != null || m_strCloud != null;
	public bool inConflict() => m_strLocal != null && m_strCloud != null && m_strLocal != m_strCloud;

	public void markAsResolved()
	{
		m_strCloud = m_strLocal;
		AGSWhispersyncClient.Uploaded();
	}

	public void Dispose() { }
}
