using GameSparks.Core;

// What the handshake answer says about app versions and game data to download.
public class HandShakeData
{
	public bool valid;
	// null: no such version
	public string minForceVersion;
	public string minWarnVersion;
	public long? levelsVersionToUse;
	public long? settingsVersionToUse;
	public string levelsXmlURL;
	public string settingsXmlURL;

	public void InitWithResponse(GSTypedResponse response)
	{
		if (response == null || response.HasErrors || response.ScriptData == null)
		{
			valid = false;
			return;
		}

		GSData scriptData = response.ScriptData;
		minForceVersion = scriptData.GetString("minForceVersion");
		minWarnVersion = scriptData.GetString("minWarnVersion");
		levelsVersionToUse = scriptData.GetLong("levelsVersionToUse");
		settingsVersionToUse = scriptData.GetLong("settingsVersionToUse");
		levelsXmlURL = scriptData.GetString("levelsXmlURL");
		settingsXmlURL = scriptData.GetString("settingsXmlURL");
		valid = true;
	}
}
