/*
 * Resolves storage roots and maps a runtime platform to an asset bundle folder name.
 */
using UnityEngine;
using System.IO;

public class GTResourceManagerBase {		
	
    
    public static string GetExtPath()
    {
    	string ret = Application.persistentDataPath;

		// An empty persistent data path falls back to the path the Android activity reports
		// through GetInternalPath. A non-empty one is made absolute by DirectoryInfo.
		if(!string.IsNullOrEmpty(ret))
		{			
			ret = new DirectoryInfo(ret).FullName;
		}
		else
		{				
			ret = GTLogoAndUpdater.GetAndroidActivity().Call<string>("GetInternalPath");
		}		

    	return ret;
    }

    public static string GetDataPath() {
        return Application.streamingAssetsPath;
    }
	
	public static string GetPlatformFolderForAssetBundles(RuntimePlatform platform)
	{
		switch(platform)
		{
			case RuntimePlatform.Android:
				return "Android";
			case RuntimePlatform.IPhonePlayer:
				return "iOS";
			case RuntimePlatform.WindowsWebPlayer:
            case RuntimePlatform.OSXWebPlayer:
				return "WebPlayer";
			case RuntimePlatform.WindowsPlayer:
				return "Windows";
			case RuntimePlatform.OSXPlayer:
				return "OSX";
			// Editor platforms share the Android folder, and unlisted platforms yield null.
			case RuntimePlatform.OSXEditor:
			case RuntimePlatform.WindowsEditor:
				return "Android";
			default:
				return null;
		}
	}	
}
