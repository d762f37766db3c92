using UnityEngine;
using System.Collections;
using System;
using System.Runtime.InteropServices;
using System.Net;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using LitJson;

public class GTLogoAndUpdater : MonoBehaviour
{
	const string LIBNAME = "sqlite_unity_plugin";

    [DllImport(LIBNAME, EntryPoint = "MallocUnZipBuffer", CallingConvention = CallingConvention.Cdecl)]
    private static extern bool MallocUnZipBuffer(int size);

    [DllImport(LIBNAME, EntryPoint = "FreeUnZipBuffer", CallingConvention = CallingConvention.Cdecl)]
    private static extern void FreeUnZipBuffer();

    [DllImport(LIBNAME, EntryPoint = "OpenZipArchive", CallingConvention = CallingConvention.Cdecl)]
    private static extern IntPtr OpenZipArchive([MarshalAs(UnmanagedType.LPStr)] string path);

    [DllImport(LIBNAME, EntryPoint = "CloseZipArchive", CallingConvention = CallingConvention.Cdecl)]
    private static extern IntPtr CloseZipArchive(IntPtr content);

    [DllImport(LIBNAME, EntryPoint = "GotoFirstFileInZipArchive", CallingConvention = CallingConvention.Cdecl)]
    private static extern bool GotoFirstFileInZipArchive(IntPtr content);

    [DllImport(LIBNAME, EntryPoint = "GotoNextFileInZipArchive", CallingConvention = CallingConvention.Cdecl)]
    private static extern bool GotoNextFileInZipArchive(IntPtr content);

    [DllImport(LIBNAME, EntryPoint = "GotoFilePosInZipArchive", CallingConvention = CallingConvention.Cdecl)]
    private static extern bool GotoFilePosInZipArchive(IntPtr content, int ufileNum, int ufilePos);

    [DllImport(LIBNAME, EntryPoint = "GetCurrentFileInfoInZipArchive", CallingConvention = CallingConvention.Cdecl)]
    private static extern bool GetCurrentFileInfoInZipArchive(IntPtr content, ref IntPtr path, ref ulong size, ref ulong ufileNum, ref ulong ufilePos);

    [DllImport(LIBNAME, EntryPoint = "IsCurrentFileNameStartWith", CallingConvention = CallingConvention.Cdecl)]
    private static extern bool IsCurrentFileNameStartWith(IntPtr content, [MarshalAs(UnmanagedType.LPStr)] string str);

    [DllImport(LIBNAME, EntryPoint = "BeginUnCompress", CallingConvention = CallingConvention.Cdecl)]
    private static extern bool BeginUnCompress(IntPtr content, [MarshalAs(UnmanagedType.LPStr)] string path);

    [DllImport(LIBNAME, EntryPoint = "UnCompress", CallingConvention = CallingConvention.Cdecl)]
    private static extern int UnCompress(IntPtr content);

    [DllImport(LIBNAME, EntryPoint = "EndUnCompress", CallingConvention = CallingConvention.Cdecl)]
    private static extern bool EndUnCompress(IntPtr content);

    private const int m_TestFrame = 5 * 60;
    private const int m_TestTotalSize = 10 * 1000 * 1000;
    private const float m_update_delay = 0.3f;

    private bool m_need_extract_internal_res = false;
    private bool m_need_full_res = false;
    private int m_downloading_index = -1;
    private int m_downloading_size = -1;
    private int m_file_size = -1;
    private int m_file_size_wrote = -1;
    private int m_file_begin_size = -1;
    private float m_file_begin_time = -1;
    private GameObject m_panel_logo = null;
    private UITexture m_logo_cover = null;
    private GameObject m_panel_update = null;
    private UITexture m_update_cover = null;
    private UILabel m_update_label = null;
    private UILabel m_dialog_label_title = null;
    private UILabel m_dialog_label_size = null;
    private UILabel m_dialog_label_netstate = null;
    private UILabel m_dialog_label_one_text = null;
    private UILabel m_dialog_label_button = null;
    private UITexture m_dialog_button = null;
    private GameObject m_dialog = null;
    private GameObject m_progress = null;
    private UITexture m_progress_texture = null;
    private UITexture m_progress_poly = null;
    private Texture2D[] m_poly_frames = null;
    private int m_poly_frame = 0;
    private float m_poly_update_time = 0;
    private UILabel m_progress_label = null;
    private UILabel m_label_ver_self = null;
    private UILabel m_label_ver_server = null;
    private object m_lock = null;

    private bool m_to_logo_fade_out = false;
    private bool m_to_update_fade_in = false;
    private bool m_to_request = false;
    private bool m_to_download = false;
    private bool m_to_download_ok = false;
    private bool m_to_load_level = false;

    private float m_update_time = 0;

    private bool m_RetryJson = false;

    private bool nomore_memory = false;

    private bool m_error = false;
    private bool m_error_download = false;
    private bool m_error_extract = false;
    private bool m_retry = false;
    private bool m_update = false;
    private bool m_update_program = false;
    private bool m_update_full = false;
    private static string m_url_program = null;
    private List<LitJson.JsonData> m_packages = null;
    private bool m_one_file_done = false;
    private float m_file_speed = 0;
    private int m_size_total = 0;

    public static readonly string s_DbHideName = "UI.PAK";
    public static readonly string s_DbHideName_English = "UI_English.PAK";
    public static readonly string s_LuaHideName = "activities.lua.txt";

    public static string program_version = "1.7.8";
    private static string channel = Language.channel;
    private static string host = "192.168.0.99";
    public static bool isFirstDownload = false;
    private static string m_res_version = program_version;
    private static readonly string[] s_ResDirs = new string[]{
        "db",
        "text",
        "ui",
        "video"
    };
    private static readonly string[] s_ResFiles = new string[]{
        "DEF_DATA",
        "res_version.txt",
        "Geart3D.dll"
    };

    public static float ExtractFilesTime = 0f;

    int appExamineType = 0;
    private bool m_ShowIad;
    private float proWidth;
    private bool isGoogle;

    private IEnumerator sendIDFAToServer()
    {
        string url = "http://{0}/master/GM/tmp_process/record_idfa.php?device_id={1}&idfa={2}";
        url = string.Format(url, Hosts.backGroundServer, GetDeviceID(), ZSInterface.getIosIDFA());
        WWW www = new WWW(url);
        yield return www;
    }

    public static string GetDeviceID()
    {
        return GetAndroidActivity().Call<string>("GetDeviceID");
    }

    private IEnumerator loadFontAssetBundleAsyn(AssetBundleHolder holder)
    {
        string folder = "/InterAssetBundles/"
            + GTResourceManagerBase.GetPlatformFolderForAssetBundles(Application.platform);
        string md5 = "5855e3c59f0d6fa50557fdc724846cf5";
        string name = folder+"/"+md5;
        name = Application.streamingAssetsPath+ name;
        UnityEngine.Debug.LogError("www load name=" + name);
       
        WWW www = new WWW(name);

        yield return www;
        if(string.IsNullOrEmpty(www.error))
        {
            holder.assetBundle = www.assetBundle;
        }
        else
        {
            holder.assetBundle = null;
            GTDebug.LogError(www.error);
        }
        yield break;
    }

    void showBanner()
    {
        
    }

    void onBannerLoaded()
    {

    }

    void onBannerClick()
    {

    }

    private void Awake()
    {
        ZSInterface.init(GetAndroidActivity());//初始化SDK
        ZeroTestinInterface.Init("YOUR_TESTIN_APP_KEY", Application.platform + "_" + Language.channel, ZSInterface.getChannel());

        program_version = ZSInterface.getGameVersion();

        Transform panelRoot = transform;

        Transform panelLogo = panelRoot.Find("Camera/logo");
        Transform panelUpdate = panelRoot.Find("Camera/update");
        m_panel_update = panelUpdate.gameObject;

        m_panel_logo = panelLogo.gameObject;

        // 活动换皮肤
        string bgName = ZSInterface.Dispatch("get_logo_bgname", new string[]{});
        if (!string.IsNullOrEmpty(bgName))
        {
            bgName = string.Format("ui/texture/{0}", bgName);
            UITexture tbg = panelUpdate.Find("bg").GetComponent<UITexture>();
            if (tbg != null)
            {
                Texture texture = Resources.Load(bgName) as Texture;
                if (texture != null)
                {
                    tbg.mainTexture = texture;
                }
            }
        }
    }

    private bool isOBBLoaded
    {
        get
        {
            return Path.GetExtension(Application.dataPath).ToLower() == ".obb";
        }
    }

    private IEnumerator Start()
    {
        Camera uicamera = transform.GetComponentInChildren<Camera>();
        if (uicamera != null)
        {
            uicamera.orthographicSize = GTUIManagerBase.GetScreenScale();
        }
        UnityEngine.Debug.Log("1 version = " + program_version + " res version = " + m_res_version);
        m_res_version = program_version;
        m_res_version = ReadResVersion ();
        UnityEngine.Debug.Log("2 version = " + program_version + " res version = " + m_res_version);

        UserActionUploader.uploadAction(UserActionUploader.Action.GameBegin, new string[] { m_res_version });
        AppFlyerInterface.init();
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        if (m_ShowIad) showBanner();

        WaitForSeconds wait = new WaitForSeconds(0.5f);
        UnityEngine.Debug.LogErrorFormat("dataPath: {0}", Application.dataPath);
        string lvl = ZSInterface.Dispatch("GetLVL", new string[] { });
        if (!string.IsNullOrEmpty(lvl))
        {
            UnityEngine.Debug.LogError("apk use obb");
            if (!isOBBLoaded)
            {
                GooglePlayDownloader.InitService(lvl);
                string expPath = GooglePlayDownloader.GetExpansionFilePath();
                if (expPath == null)
                {
                    UnityEngine.Debug.LogError("External storage is not available!");
                }
                deleteBigRes(true);
                string mainPath = GooglePlayDownloader.GetMainOBBPath(expPath);

                GooglePlayDownloader.FetchOBB();
                Console.WriteLine("\nOBB DOWNLOAD: Trying to fetch main path\n");
                Console.WriteLine("\nOBB DOWNLOAD: Main path = " + mainPath + "\n");
                do
                {
                    yield return wait;
                    mainPath = GooglePlayDownloader.GetMainOBBPath(expPath);
                }
                while (mainPath == null);
                Console.WriteLine("The obb ressource download end!!!");
            }
        }
        else
        {
            UnityEngine.Debug.LogError("LVL is null");
        }
        
        AssetBundleHolder holder = new AssetBundleHolder();
        yield return StartCoroutine(loadLocalAssetBundleAsyn(holder));
        AssetBundle assetBundle = holder.assetBundle;
        if(assetBundle != null)
        {
            TextAsset asset = assetBundle.LoadAsset<TextAsset>("Localization.txt");
            if (asset != null)
            {
                Localization.LoadCSV(asset);
                Localization.language = Language.languageName;
            }

            assetBundle.Unload(true);
        }

        if (string.IsNullOrEmpty(GTResourceManagerBase.GetExtPath()))
        {
            GetAndroidActivity().Call("OpenDialog", string.Empty, "检测不到SD卡，请确保安装与设置正确后重新进入游戏。", new PathErrorDialogClickListener());
            yield break;
        }

        Application.targetFrameRate = 60;

        m_logo_cover = transform.Find("Camera/logo/cover").GetComponent<UITexture>();
        m_update_cover = transform.Find("Camera/update/cover").GetComponent<UITexture>();
        m_update_label = transform.Find("Camera/update/label_state").GetComponent<UILabel>();
        m_lock = new object();
        m_update_label.text = Localization.Get("LABEL_STATE_CHECK_VERSION");
        m_dialog_label_button = transform.Find("Camera/update/dialog/label_button_beauty").GetComponent<UILabel>();
        m_dialog_label_title = transform.Find("Camera/update/dialog/label_0").GetComponent<UILabel>();
        m_dialog_label_size = transform.Find("Camera/update/dialog/label_1").GetComponent<UILabel>();
        m_dialog_label_netstate = transform.Find("Camera/update/dialog/label_2").GetComponent<UILabel>();
        m_dialog_label_one_text = transform.Find("Camera/update/dialog/label_3").GetComponent<UILabel>();

        m_dialog = transform.Find("Camera/update/dialog").gameObject;
        m_dialog_button = transform.Find("Camera/update/dialog/button").GetComponent<UITexture>();

        m_progress = transform.Find("Camera/update/progress").gameObject;
        m_progress_texture = transform.Find("Camera/update/progress/progress").GetComponent<UITexture>();
        m_progress_poly = transform.Find("Camera/update/progress/poly").GetComponent<UITexture>();
        m_progress_label = transform.Find("Camera/update/progress/label_ver_progress").GetComponent<UILabel>();
        m_label_ver_self = transform.Find("Camera/update/progress/label_ver_0").GetComponent<UILabel>();
        m_label_ver_server = transform.Find("Camera/update/progress/label_ver_1").GetComponent<UILabel>();

        m_poly_frames = new Texture2D[3];
        m_poly_frames[0] = Resources.Load<Texture2D>("ui/update/poly");
        m_poly_frames[1] = Resources.Load<Texture2D>("ui/update/poly_2");
        m_poly_frames[2] = Resources.Load<Texture2D>("ui/update/poly_3");
        m_poly_frame = 0;
        m_poly_update_time = Time.realtimeSinceStartup;

        //马来西亚进度条
        if (Language.nation == Language.Nation.Malaysia || Language.nation == Language.Nation.Africa)
        {
            int mark = 1;    //默认是英文界面
            if (PlayerPrefs.HasKey("LanguageSelect"))
            {
                mark = PlayerPrefs.GetInt("LanguageSelect");
            }

            if (mark == 0)   //中文界面
            {
                m_progress_texture = transform.Find("Camera/update/progress/malaysia_chinese_progress").GetComponent<UITexture>();
                transform.Find("Camera/update/progress/malaysia_chinese_progress").gameObject.SetActive(true);
                transform.Find("Camera/update/progress/malaysia_chinese_bg").gameObject.SetActive(true);
                transform.Find("Camera/update/progress/malaysia_english_progress").gameObject.SetActive(false);
                transform.Find("Camera/update/progress/malaysia_english_bg").gameObject.SetActive(false);

                transform.Find("Camera/update/progress/progress").gameObject.SetActive(false);
                transform.Find("Camera/update/progress/bg").gameObject.SetActive(false);
            }
            else if (mark == 1)  //英文界面
            {
                m_progress_texture = transform.Find("Camera/update/progress/malaysia_english_progress").GetComponent<UITexture>();
                transform.Find("Camera/update/progress/malaysia_chinese_progress").gameObject.SetActive(false);
                transform.Find("Camera/update/progress/malaysia_chinese_bg").gameObject.SetActive(false);
                transform.Find("Camera/update/progress/malaysia_english_progress").gameObject.SetActive(true);
                transform.Find("Camera/update/progress/malaysia_english_bg").gameObject.SetActive(true);

                transform.Find("Camera/update/progress/progress").gameObject.SetActive(false);
                transform.Find("Camera/update/progress/bg").gameObject.SetActive(false);
            }
            else
            {
                m_progress_texture = transform.Find("Camera/update/progress/progress").GetComponent<UITexture>();
                transform.Find("Camera/update/progress/malaysia_chinese_progress").gameObject.SetActive(false);
                transform.Find("Camera/update/progress/malaysia_chinese_bg").gameObject.SetActive(false);
                transform.Find("Camera/update/progress/malaysia_english_progress").gameObject.SetActive(false);
                transform.Find("Camera/update/progress/malaysia_english_bg").gameObject.SetActive(false);
                transform.Find("Camera/update/progress/progress").gameObject.SetActive(true);
                transform.Find("Camera/update/progress/bg").gameObject.SetActive(true);
            }
        }

        proWidth = m_progress_texture.width;

        m_dialog_label_title.text = Localization.Get("LABEL_0");
        switch(GetNetState())
        {
            case NetState.Wifi:
                m_dialog_label_netstate.text = Localization.Get("LABEL_2_WIFI");
                break;
            case NetState.Mobile:
                m_dialog_label_netstate.text = Localization.Get("LABEL_2_MOBILE");
                break;
            case NetState.None:
                m_dialog_label_netstate.text = string.Empty;
                break;
        }

        Texture2D black = new Texture2D(2, 2, TextureFormat.ARGB32, false);
        Color tempColor = new Color(0, 0, 0, 1);
        black.SetPixels(new Color[]{ tempColor, tempColor, tempColor, tempColor });
        black.Apply();
        m_logo_cover.mainTexture = black;

        m_res_version = ReadResVersion ();

        Debug.Log("Unity Start()6");

        AssetBundleHolder fontBundleHolder = new AssetBundleHolder();
        yield return StartCoroutine(loadFontAssetBundleAsyn(fontBundleHolder));
        assetBundle = fontBundleHolder.assetBundle;
        if(assetBundle != null)
        {
            GameObject fontHolderObj = assetBundle.LoadAsset("shared fonts.prefab") as GameObject;
            if(fontHolderObj != null)
            {
                SharedObjects fontHolder = fontHolderObj.GetComponent<SharedObjects>();
                if(fontHolder != null)
                {
                    UnityEngine.Object[] objs = fontHolder.objects;
                    if(objs != null && objs.Length > 0)
                    {
                        Font normalFont = objs[0] as Font;
                        Font beautyFont = objs[1] as Font;

                        UILabel[] sceneLabels = this.gameObject.GetComponentsInChildren<UILabel>(true);
                        int len = sceneLabels.Length;
                        for(int index = 0; index != len;++index)
                        {
                            UILabel label = sceneLabels[index];
                            if(label.gameObject.name.Contains("beauty"))
                            {
                                label.trueTypeFont = beautyFont;
                            }
                            else
                            {
                                label.trueTypeFont = normalFont;
                            }
                        }
                    }
                }
            }

            assetBundle.Unload(false);
        }

        StartCoroutine(playLogoCg());
    }


    private IEnumerator loadLocalAssetBundleAsyn(AssetBundleHolder holder)
    {
        string folder = "/InterAssetBundles/"
            + GTResourceManagerBase.GetPlatformFolderForAssetBundles(Application.platform);
        string md5 = "3d8d32f52957c85c3365ec4da9c587df";
        string name = folder + "/" + md5;
        name = Application.streamingAssetsPath + name;
        UnityEngine.Debug.LogError("www load name=" + name);
        WWW www = new WWW(name);

        yield return www;

        UnityEngine.Debug.LogError("loadLocalAssetBundleAsyn, www.error = " + www.error);
        if (string.IsNullOrEmpty(www.error))
        {
            holder.assetBundle = www.assetBundle;
        }
        else
        {
            holder.assetBundle = null;
        }
        yield break;
    }

    private IEnumerator playLogoCg()
    {
        setScreenResolution ();

        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        m_update_cover.gameObject.SetActive(false);

        OnUpdateFadeInDone();

        OnShowUpdate();
    }

    private void UpdateLabel(string text)
    {
        m_update_label.text = text;
    }

    public static int ConvertVersion(string ver)
    {
        string[] parts = ver.Split(new char[] { '.' });
        int v1 = Convert.ToInt32(parts[0]) * 1000 * 1000;
        int v2 = Convert.ToInt32(parts[1]) * 1000;
        int v3 = Convert.ToInt32(parts[2]);
        return v1 + v2 + v3;
    }

    public static int GetResVersion()
    {
        return ConvertVersion(m_res_version);
    }

    public static string GetResVersionString()
    {
        return m_res_version;
    }

    public static int GetProgramVersion()
    {
        return ConvertVersion(program_version);
    }

    private string ReadResVersion()
    {
        string ver = null;

        string path = GTResourceManagerBase.GetExtPath() + "/res_version.txt";
        PlayerPrefs.DeleteKey("res_versiontxt");
        if (PlayerPrefs.HasKey("res_versiontxt"))
        {
            ver = PlayerPrefs.GetString("res_versiontxt");
        }
        else if (File.Exists(path))
        {
            ver = File.ReadAllText(path);
        }

        if (string.IsNullOrEmpty(ver))
        {
            PlayerPrefs.SetInt("ResVersion", 0);
            m_need_extract_internal_res = true;
            ver = m_res_version;
        }
        else
        {
            if (ConvertVersion(ver) < ConvertVersion(program_version))
            {
                File.Delete(path);
                m_need_extract_internal_res = true;
                PlayerPrefs.SetInt("ResVersion", 0);
                ver = program_version;
            }
        }
        m_need_full_res = false;
        return ver;
    }

    private void WriteResVersion(string version)
    {
        string path = GTResourceManagerBase.GetExtPath() + "/res_version.txt";
        File.WriteAllText(path, version);
        PlayerPrefs.SetString("res_versiontxt", version);
    }

    private IEnumerator ExtractFilesFromAPK()
    {
        Debug.LogError("begin ExtractFilesFromAPK");

        string output_dir = GTResourceManagerBase.GetExtPath();
        yield return 0;

        ExtractFilesTime = 0f;
        float time = Time.realtimeSinceStartup;

        string root = "assets";

        string asset_assetbundle_filter = root + "/AssetBundles";
        string asset_inter_assetbundle_filter = root + "/InterAssetBundles";
        string asset_bin_filter = root + "/bin";
        string asset_version = root + "/packVersion";
        string path = Application.streamingAssetsPath;
        path = path.Substring("jar:file://".Length,
            path.Length - "jar:file://".Length);

        string apk = path.Substring(0, path.Length - "!/assets".Length);

        ZSInterface.Dispatch("zipStart", new string[] { });

        int unZipBufflen = 512 * 1024 * 4;
        bool mallocResult = MallocUnZipBuffer(unZipBufflen);
        if (!mallocResult)
        {
            UnityEngine.Debug.LogError("can't malloc memery");
            yield break;
        }

        IntPtr zip = OpenZipArchive(apk);

        if (zip == IntPtr.Zero)
        {
            UnityEngine.Debug.LogError(string.Format("open zip archive : {0} failed!", apk));
            FreeUnZipBuffer();
            yield break;
        }

        if (!GotoFirstFileInZipArchive(zip))
        {
            UnityEngine.Debug.LogError(string.Format("goto first file failed!"));
            CloseZipArchive(zip);
            FreeUnZipBuffer();
            yield break;
        }

        int frameRate = Application.targetFrameRate;
        Application.targetFrameRate = 120;//为了解压流畅120帧刷新

        ulong filenum = 0;
        ulong filepos = 0;
        ulong extractSize = 0;
        ulong extractSizeAll = 0;
        IntPtr filepath = IntPtr.Zero;
        List<ZipFileData> filelist = new List<ZipFileData>();
        int count = 0;
        bool findnext = true;
        bool isUsingObb = isOBBLoaded;
        while (findnext)
        {
            if (!IsCurrentFileNameStartWith(zip, asset_bin_filter) && !IsCurrentFileNameStartWith(zip, asset_inter_assetbundle_filter) && !IsCurrentFileNameStartWith(zip, asset_version) && IsCurrentFileNameStartWith(zip, root))
            {
                if (GetCurrentFileInfoInZipArchive(zip, ref filepath, ref extractSize, ref filenum, ref filepos))
                {
                    string filename = Marshal.PtrToStringAnsi(filepath);
                    UnityEngine.Debug.LogError(filename);
                    if (!isUsingObb || extractSize < 100 * 1024 * 1024 || Path.GetExtension(filename).ToLower() != ".pak")
                    {
                        count++;
                        extractSizeAll += extractSize;
                        ZipFileData data = new ZipFileData();
                        data.filename = filename;
                        data.filenum = (int)filenum;
                        data.filepos = (int)filepos;
                        filelist.Add(data);
                    }
                }
            }
            findnext = GotoNextFileInZipArchive(zip);
        }

        extractSize = 0;
        float updateTime = Time.realtimeSinceStartup;
        foreach (var item in filelist)
        {
            if (GotoFilePosInZipArchive(zip, item.filenum, item.filepos))
            {
                string output = string.Format("{0}{1}", output_dir, item.filename.Substring(root.Length));
                if (!IsInsideFolder(output_dir, output))
                {
                    UnityEngine.Debug.LogError("skip zip entry outside output dir: " + item.filename);
                    continue;
                }
                FileInfo fi = new FileInfo(output);
                if (!fi.Directory.Exists)
                {
                    fi.Directory.Create();
                }

                if (BeginUnCompress(zip, output))
                {
                    int extracted = UnCompress(zip);
                    if (extracted == -1)
                    {
                        nomore_memory = true;

                        m_dialog_label_title.gameObject.SetActive(false);
                        m_dialog_label_size.gameObject.SetActive(false);
                        m_dialog_label_netstate.gameObject.SetActive(false);
                        m_dialog_label_one_text.text = Localization.Get("LABEL_NOMORE_USABLE_SPACE");
                        m_dialog_label_one_text.gameObject.SetActive(true);
                        m_dialog_label_button.text = Localization.Get("LABEL_BUTTON_SURE");
                        m_dialog.SetActive(true);

                        EndUnCompress(zip);

                        while (true)
                        {
                            yield return 0;
                        }
                    }

                    while (extracted != 0)
                    {
                        if (extracted > 0)
                        {
                            extractSize += (ulong)extracted;
                        }
                        extracted = UnCompress(zip);
                        if (extracted == -1)
                        {
                            nomore_memory = true;

                            m_dialog_label_title.gameObject.SetActive(false);
                            m_dialog_label_size.gameObject.SetActive(false);
                            m_dialog_label_netstate.gameObject.SetActive(false);
                            m_dialog_label_one_text.text = Localization.Get("LABEL_NOMORE_USABLE_SPACE");
                            m_dialog_label_one_text.gameObject.SetActive(true);
                            m_dialog_label_button.text = Localization.Get("LABEL_BUTTON_SURE");
                            m_dialog.SetActive(true);

                            EndUnCompress(zip);
                            while (true)
                            {
                                yield return 0;
                            }
                        }
                        if (Time.realtimeSinceStartup - updateTime >= m_update_delay)
                        {
                            updateTime = Time.realtimeSinceStartup;
                            UpdateProgress((int)((float)extractSize / (float)extractSizeAll * 100f));
                            yield return 0;
                        }
                    }
                    EndUnCompress(zip);
                }
            }
        }

        CloseZipArchive(zip);
        FreeUnZipBuffer();

        Application.targetFrameRate = frameRate;

        ExtractFilesTime = Time.realtimeSinceStartup - time;
        GTDebug.LogError("uncompress cost：" + ExtractFilesTime);

        WriteResVersion(m_res_version);

        yield return 0;
        m_to_request = true;

        ZSInterface.Dispatch("zipEnd", new string[] { });

        UpdateProgress(100);
        UpdateLabel(string.Empty);

        UserActionUploader.uploadAction(UserActionUploader.Action.ExtractEnd);
    }

    private IEnumerator ExtractResFromCPlus(string path)
    {
        string output_dir = GTResourceManagerBase.GetExtPath();
        int unZipBufflen = 512 * 1024 * 4;
        bool mallocResult = MallocUnZipBuffer(unZipBufflen);
        if (!mallocResult)
        {
            UnityEngine.Debug.LogError("can't malloc memery");
            m_error_extract = true;
            yield break;
        }

        IntPtr zip = OpenZipArchive(path);

        if (zip == IntPtr.Zero)
        {
            UnityEngine.Debug.LogError(string.Format("open zip archive : {0} failed!", path));
            FreeUnZipBuffer();
            m_error_extract = true;
            yield break;
        }

        if (!GotoFirstFileInZipArchive(zip))
        {
            UnityEngine.Debug.LogError(string.Format("goto first file failed!"));
            CloseZipArchive(zip);
            FreeUnZipBuffer();
            m_error_extract = true;
            yield break;
        }

        UpdateLabel(Localization.Get("LABEL_STATE_UNCOMPRESS"));

        int frameRate = Application.targetFrameRate;
        Application.targetFrameRate = 120;//为了解压流畅120帧刷新

        ulong filenum = 0;
        ulong filepos = 0;
        ulong extractSize = 0;
        ulong extractSizeAll = 0;
        IntPtr filepath = IntPtr.Zero;
        List<ZipFileData> filelist = new List<ZipFileData>();
        int count = 0;
        bool findnext = true;
        while (findnext)
        {
            if (GetCurrentFileInfoInZipArchive(zip, ref filepath, ref extractSize, ref filenum, ref filepos))
            {
                count++;
                extractSizeAll += extractSize;
                ZipFileData data = new ZipFileData();
                data.filename = Marshal.PtrToStringAnsi(filepath);
                data.filenum = (int)filenum;
                data.filepos = (int)filepos;
                filelist.Add(data);
            }
            findnext = GotoNextFileInZipArchive(zip);
        }

        extractSize = 0;
        float updateTime = Time.realtimeSinceStartup;
        foreach (var item in filelist)
        {
            if (GotoFilePosInZipArchive(zip, item.filenum, item.filepos))
            {
                string output = string.Format("{0}/{1}", output_dir, item.filename);
                UnityEngine.Debug.LogError("output=" + output);
                if (!IsInsideFolder(output_dir, output))
                {
                    UnityEngine.Debug.LogError("skip zip entry outside output dir: " + item.filename);
                    continue;
                }
                FileInfo fi = new FileInfo(output);
                if (!fi.Directory.Exists)
                {
                    fi.Directory.Create();
                }

                if (BeginUnCompress(zip, output))
                {
                    int extracted = UnCompress(zip);
                    if (extracted == -1)
                    {
                        nomore_memory = true;
                        m_dialog_label_title.gameObject.SetActive(false);
                        m_dialog_label_size.gameObject.SetActive(false);
                        m_dialog_label_netstate.gameObject.SetActive(false);
                        m_dialog_label_one_text.text = Localization.Get("LABEL_NOMORE_USABLE_SPACE");
                        m_dialog_label_one_text.gameObject.SetActive(true);
                        m_dialog_label_button.text = Localization.Get("LABEL_BUTTON_SURE");
                        m_dialog.SetActive(true);

                        EndUnCompress(zip);

                        while (true)
                        {
                            yield return 0;
                        }
                    }

                    while (extracted != 0)
                    {
                        if (extracted > 0)
                        {
                            extractSize += (ulong)extracted;
                        }
                        extracted = UnCompress(zip);
                        if (extracted == -1)
                        {
                            nomore_memory = true;

                            m_dialog_label_title.gameObject.SetActive(false);
                            m_dialog_label_size.gameObject.SetActive(false);
                            m_dialog_label_netstate.gameObject.SetActive(false);
                            m_dialog_label_one_text.text = Localization.Get("LABEL_NOMORE_USABLE_SPACE");
                            m_dialog_label_one_text.gameObject.SetActive(true);
                            m_dialog_label_button.text = Localization.Get("LABEL_BUTTON_SURE");
                            m_dialog.SetActive(true);

                            EndUnCompress(zip);
                            while (true)
                            {
                                yield return 0;
                            }
                        }
                        if (Time.realtimeSinceStartup - updateTime >= m_update_delay)
                        {
                            updateTime = Time.realtimeSinceStartup;
                            UpdateProgress((int)((float)extractSize / (float)extractSizeAll * 100f));
                            yield return 0;
                        }
                    }
                    EndUnCompress(zip);
                }
            }
        }

        CloseZipArchive(zip);
        FreeUnZipBuffer();

        Application.targetFrameRate = frameRate;
    }

    private static bool IsInsideFolder(string folder, string path)
    {
        string baseFull = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder).TrimEnd('/', '\\') + Path.DirectorySeparatorChar;
        string full = Path.GetFullPath(path);
        return full.StartsWith(baseFull, StringComparison.Ordinal);
    }

    private IEnumerator ExtractResPackage(string path)
    {
        yield return 0;
        yield return StartCoroutine(ExtractResFromCPlus(path));
    }

    public static string HttpGet(string Url, out string error)
    {
        try
        {
            HttpWebRequest req = WebRequest.Create(Url) as HttpWebRequest;
            req.Method = "GET";
            req.ContentType = "text/html;charset=UTF-8";
            req.Timeout = 2000;

            HttpWebResponse response = req.GetResponse() as HttpWebResponse;
            System.IO.Stream stream = response.GetResponseStream();
            StreamReader sr = new StreamReader(stream, Encoding.GetEncoding("utf-8"));
            string ret = sr.ReadToEnd();
            sr.Close();
            stream.Close();

            error = null;
            return ret;
        }
        catch (Exception e)
        {
            error = e.ToString();
            return string.Empty;
        }
    }

    public enum NetState
    {
        None = 0,
        Wifi,
        Mobile,
    }


    private string getUpdateServer()
    {

        if (Language.nation != Language.Nation.China)
        {

#if UNITY_ANDROID
            string otherServer = "test150";
            if(isGoogle) return "testgoogle150";
#else
            string otherServer = "test150";
#endif
            if (otherServer != null && !otherServer.Equals(""))
            {
                return otherServer;
            }
            else
            {
                return "test150";
            }
        }

        //安卓宣传包，渠道号Sdk_yingyongbao
        if (ZSInterface.getChannel() == "Sdk_yingyongbao")
        {
            return "yingyongbao135";
        }

        if (ZSInterface.isIosFeiLiuAppStore())
        {
            //渠道商
            if(Hosts.appstorePackType == Hosts.AppStorePackType.One)
            {

                return "AppStoreOne150";

            }else if(Hosts.appstorePackType == Hosts.AppStorePackType.Two)
            {

                return "AppStoreTwo140";
            }
            else
            {
                return "AppStore140";
            }
            
        }

        //正式平台服务器
        return "GongCe170";
    }

    private IEnumerator RequestVersion()
    {
        UserActionUploader.uploadAction(UserActionUploader.Action.UpdateCheckBegin, null);
        
        string actionSize = "NoUpdate";//这个参数用来默认赋值，如果检查出来是不更新，那么大小就会向uba层报这个。
        string updatefull = "0";
        if (m_need_full_res)
        {
            updatefull = "1";
        }
        else
        {
            updatefull = "0";
        }
        string platform = "Android";
        string server = getUpdateServer();
        string url = "http://" + Hosts.updateServer + "/def/res_update.php?version=" + m_res_version + "&platform=" + platform + "&channel=" + channel + "&server=" + server + "&updatefull=" + updatefull + "&gamechannel=" + ZSInterface.getChannel();
        string bdver = ZSInterface.appVersion;
        if (string.IsNullOrEmpty(bdver))
        {
            bdver = string.Empty;
        }
        url = url + "&edition=" + bdver;
        UnityEngine.Debug.LogError(url);
        
        WWW www = new WWW(url);
        yield return www;
        string error = www.error;
        string txt = www.text;

        if (!string.IsNullOrEmpty(error))
        {
            m_error = true;
            GTDebug.LogError("res version request error:" + error);
            yield break;
        }

        GTDebug.Log(txt);

        //{"result":1,"update_full":false,"error":"invalid version 0.2.0, version not found 0.4.3 not found in bugfix branch."}
        JsonData result = null;
        try
        {
            result = JsonMapper.ToObject(txt);
        }
        catch(Exception e)
        {
            m_dialog_label_title.gameObject.SetActive(false);
			m_dialog_label_size.gameObject.SetActive(false);
			m_dialog_label_netstate.gameObject.SetActive(false);
			m_dialog_label_one_text.text = Localization.Get("LABEL_ERROR_RETRY");
			m_dialog_label_one_text.gameObject.SetActive(true);
			m_dialog_label_button.text = Localization.Get("LABEL_BUTTON_RETRY");
			m_dialog.SetActive(true);
            m_RetryJson = true;//重新请求json。
            GTDebug.LogError("update json parse error!json=" + txt + "\n url=" + url);
            GTDebug.LogError("RequestVersion parse json catch error message=" + e.Message );
            yield break;
        }

        if ((int)result["result"] != 0)
        {
            m_error = true;
            GTDebug.LogError("res version result error:" + (string)result["error"]);
            yield break;
        }

        if (!result.Keys.Contains("update_full"))
        {
            m_need_full_res = false;
        }
        else
        {
            m_need_full_res = (bool)result["update_full"];
            if (m_need_full_res)
            {
                deleteBigRes(false);
            }
        }
        m_to_download = true;
        if (result.Keys.Contains("judge"))
        {
            string judge = result["judge"].ToString();
            appExamineType = int.Parse(judge);
        }
        else
        {
            appExamineType = 0;
        }

        m_update = (bool)result["update"];

        if (!m_update)
        {
            GTDebug.Log("it is the most new version");
            actionSize = "NoUpdate";
        }
        else
        {
            m_update_program = (bool)result["update_program"];
            if (m_update_program)
            {
                GTDebug.Log("must update the program");
                m_url_program = (string)result["url_program"];
                actionSize = "UpdateProgram";
            }
            else
            {
                JsonData update_packages = result["update_packages"];
                m_packages = new List<JsonData>();
                foreach (string item in update_packages.Keys)
                {
                    JsonData pack = update_packages[item];
                    m_packages.Add(pack);
                }
                
                ProcessPackages();

                GTDebug.Log(string.Format("found {0} file package to be download.", m_packages.Count));

                actionSize = (m_size_total*1.0f / (1024.0f*1024.0f))+"M";//大小是MB
            }
        }
        UserActionUploader.uploadAction(UserActionUploader.Action.UpdateCheckEnd, new string[]{actionSize});
    }



    private void DeleteDirectory(string path)
    {
        DirectoryInfo dir = new DirectoryInfo(path);
        if(dir.Exists)
        {
            DirectoryInfo[] children = dir.GetDirectories ();
            foreach(DirectoryInfo child in children)
            {
                try
                {
                    child.Delete(true);
                }
                catch(Exception e)
                {
                    GTDebug.LogError("GTLogoAndUpdater::DeleteDirectory child error="+e.ToString()+
                        ",path="+child.FullName);
                }
            } 
            try
            {
                dir.Delete(true);
            }
            catch(Exception e)
            {
                 GTDebug.LogError("GTLogoAndUpdater::DeleteDirectory error="+e.ToString()+
                        ",path="+dir.FullName);
            }
        }
      }

    private void deleteBigRes(bool allRes)
    {
        isFirstDownload = true;

        string path = GTResourceManagerBase.GetExtPath();
        if(!System.IO.Directory.Exists(path))
        {
            GTDebug.LogError("GTLogoAndUpdate::deleteBigRes error!pak path is not exist!!!"+
            "path="+path);
            return;
        }
       
        string[] pakFiles = System.IO.Directory.GetFiles(path, "*.pak");
        if(pakFiles != null)
        {
            int count = pakFiles.Length;
            for(int index = 0; index != count;++index)
            {
                string filePath = pakFiles[index];
                if(File.Exists(filePath))
                {
                    try
                    {
                        File.Delete(filePath);
                    }
                    catch(Exception e)
                    {
                        GTDebug.LogError("GTLogoAndUpdate::deleteBigRes delete pak error:"+e.ToString()+
                            ",path="+filePath);
                    }
                }
            }
        }

        if(allRes)
        {
            int count = s_ResDirs.Length;
            for(int index = 0; index != count;++index)
            {
                string childPath = path + "/" + s_ResDirs[index]+"/";
                DeleteDirectory(childPath);
            }
            count = s_ResFiles.Length;
            for(int index = 0; index != count;++index)
            {
                string filePath = path + "/" + s_ResFiles[index];
                if(File.Exists(filePath))
                {
                    try
                    {
                        File.Delete(filePath);
                    }
                    catch(Exception e)
                    {
                        GTDebug.LogError("GTLogoAndUpdate::deleteBigRes delete file error:"+e.ToString()+
                            ",path="+filePath);
                    }
                }
            }
            if(PlayerPrefs.HasKey("res_versiontxt"))
            {
                PlayerPrefs.DeleteKey("res_versiontxt");
            }
        }
    }



    private void ProcessPackages()
    {
        List<JsonData> packages = m_packages;
        Comparison<JsonData> comparison = (a, b) =>
        {
            string verA = (string)a["version"];
            string verB = (string)b["version"];
            string[] partsA = verA.Split(new char[] { '.' });
            string[] partsB = verB.Split(new char[] { '.' });
            for (int i = 0; i < 3; ++i)
            {
                int numA = Convert.ToInt32(partsA[i]);
                int numB = Convert.ToInt32(partsB[i]);

                if (numA != numB)
                {
                    return numA - numB;
                }

            }
            return 0;
        };

        packages.Sort(comparison);
        int size = 0;
        if (m_need_full_res)
        {
            m_size_total = (int)m_packages[m_packages.Count - 1]["size_full"];
        }
        else
        {
            for (int i = 0; i < m_packages.Count; ++i)
            {
                size += (int)m_packages[i]["size_update"];
            }
            m_size_total = size;
        }
        string ver = (string)m_packages[m_packages.Count - 1]["version"];
        m_dialog_label_size.text = string.Format(Localization.Get("LABEL_1"), ver, m_size_total / 1024.0f / 1024.0f);
        m_label_ver_self.text = string.Format(Localization.Get("LABEL_VER_0"), m_res_version);
        m_label_ver_server.text = string.Format(Localization.Get("LABEL_VER_1"), ver);
    }

    private void LogoFadeOut()
    {
        if (Time.time > 1)
        {
            m_logo_cover.alpha += 0.05f;
            if (m_logo_cover.alpha > 1)
            {
                m_to_logo_fade_out = false;

                m_logo_cover.alpha = 1f;

                m_BlackFrame = 0;
                setScreenResolution();
            }
        }
    }

    private int m_BlackFrame = -1;

    void setScreenResolution()
    {
        float scale = ScreenResolution.setResolution();
        m_panel_update.transform.localScale = new Vector3(scale, scale, scale);
    }

    private void OnShowUpdate()
    {
        m_panel_logo.SetActive(false);
        m_panel_update.SetActive(true);
        m_to_update_fade_in = true;
    }

    private void UpdateFadeIn()
    {
        m_update_cover.alpha -= 0.05f;
        if (m_update_cover.alpha < 0)
        {
            m_to_update_fade_in = false;
            m_update_cover.alpha = 0;
            OnUpdateFadeInDone();
        }
    }

    private void OnUpdateFadeInDone()
    {
        UserActionUploader.uploadAction(UserActionUploader.Action.ExtractBegin);
        m_update_time = Time.time;
        if (!m_need_extract_internal_res)
        {
            GTDebug.Log("do not need to extract internal res");
            m_to_request = true;
            UserActionUploader.uploadAction(UserActionUploader.Action.ExtractEnd);
            return;
        }
        deleteBigRes(true);
        m_progress.SetActive(true);
        m_panel_update.SetActive(true);

        m_label_ver_self.gameObject.SetActive(false);
        m_label_ver_server.gameObject.SetActive(false);

        UpdateLabel(Localization.Get("LABEL_STATE_UNCOMPRESS"));
        UpdateProgress(0);

        StartCoroutine(ExtractFilesFromAPK());
    }

    private void UpdateProgress(float progress)
    {
        m_progress_label.text = string.Format("{0}%", progress);
        m_progress_texture.width = (int)(proWidth * (progress / 100f));
        m_progress_texture.uvRect = new Rect(0f, 0f, m_progress_texture.width / proWidth, 1f);
    }

    private void DownloadPackages()
    {
        m_label_ver_self.gameObject.SetActive(true);
        m_label_ver_server.gameObject.SetActive(true);

        UpdateProgress(0);
        m_progress.SetActive(true);
        int size_package = (int)m_packages[0]["size_update"];
        UpdateLabel(string.Format(Localization.Get("LABEL_STATE_UPDATE_SPEED"), size_package / 1024.0f / 1024.0f, 0f, m_size_total / 1024.0f / 1024.0f));

        m_downloading_index = 0;
        DownloadPackage(m_downloading_index);
    }

    private IEnumerator TestDownloadPackages()
    {
        for (int per = 0; per < m_TestFrame; ++per)
        {
            float rate = (float)per / (float)m_TestFrame;
            UpdateProgress((int)(rate * 100.0f));
            UpdateLabel(string.Format(Localization.Get("LABEL_STATE_UPDATE_SPEED"),
                (float)m_size_total * rate / 1024.0f / 1024.0f,
                0f, m_size_total / 1024.0f / 1024.0f));
            yield return 0;
        }
        m_to_load_level = true;
    }

    private void DownloadPackage(int index)
    {
        JsonData package = m_packages[index];
        string version = (string)package["version"];

        string url = string.Empty;
        string md5 = string.Empty;
        if (m_need_full_res)
        {
            url = (string)package["url_full"];
            md5 = (string)package["md5_full"];
            m_downloading_size = (int)package["size_full"];
        }
        else
        {
            url = (string)package["url_update"];
            md5 = (string)package["md5_update"];
            m_downloading_size = (int)package["size_update"];
        }

        GTFileDownloader.DonwloadFileToPath(url, GTResourceManagerBase.GetExtPath() + "/" + version + ".zip", m_downloading_size,
            md5, OnFileWrite, OnFileDownloadComplete, OnFileDownloadError);
    }

    private void OnFileWrite(GTFileDownloader.FileInfos info)
    {
        lock (m_lock)
        {
            m_file_size_wrote = info.size_wrote;
            m_file_size = info.size;
        }
    }

    private void OnFileDownloadComplete(GTFileDownloader.FileInfos info)
    {
        m_one_file_done = true;
    }

    private void OnFileDownloadError(GTFileDownloader.FileInfos info)
    {
        GTDebug.LogError("OnFileDownloadError");
        m_error_download = true;
    }

    private IEnumerator OnOneFileDone()
    {
        JsonData package = m_packages[m_downloading_index];

        string version = (string)package["version"];
        string path = GTResourceManagerBase.GetExtPath() + "/" + version + ".zip";
        GTDebug.Log("OnOneFileDone:" + path);
        yield return StartCoroutine(ExtractResPackage(path));
        if (m_error_extract)
        {
            m_error_extract = false;
            m_error_download = true;
            yield break;
        }
        m_res_version = version;
        WriteResVersion(m_res_version);

        if (File.Exists(path))
        {
            try
            {
                File.Delete(path);
            }
            catch (Exception e)
            {
                GTDebug.LogError("delete used zip failed!path=" + path+",error="+e.ToString());
            }
        }

        m_downloading_index++;
        //两个变量一样=====》资源更新下载完成
        if (m_downloading_index >= m_packages.Count)
        {
            UserActionUploader.uploadAction(UserActionUploader.Action.UpdateEnd);
            UpdateLabel(Localization.Get("LABEL_STATE_UPDATE_DONE"));
            m_to_load_level = true;
            PlayerPrefs.SetInt("ResVersion", 1);
        }
        else
        {
            //还有更新文件，继续更新
            DownloadPackage(m_downloading_index);
        }
    }

    private void UpdateFileSize()
    {
        if (m_lock == null)
        {
            return;
        }
        lock (m_lock)
        {
            if (m_file_size >= 0 && m_file_size_wrote >= 0)
            {
                if (m_file_begin_size < 0)
                {
                    m_file_begin_size = m_file_size_wrote;
                    m_file_begin_time = Time.realtimeSinceStartup;
                }
                float dt = Time.realtimeSinceStartup - m_file_begin_time;
                if (dt > 1f)
                {
                    m_file_speed = (m_file_size_wrote - m_file_begin_size) / dt;
                    m_file_begin_size = m_file_size_wrote;
                    m_file_begin_time = Time.realtimeSinceStartup;
                }

                int size = 0;
                for (int i = 0; i < m_packages.Count; ++i)
                {
                    if (m_downloading_index > i)
                    {
                        size += (int)m_packages[i]["size_update"];
                    }
                    else
                    {
                        break;
                    }
                }
                size += m_file_size_wrote;
                float percent = (float)size / (float)m_size_total * 100.0f;
                float total_size = m_size_total / 1024.0f / 1024.0f;
                float float_size = size / 1024.0f / 1024.0f;
                float speed = m_file_speed / 1024.0f;

                if (speed < 0)
                {
                    speed = 0;
                }

                UpdateLabel(string.Format(Localization.Get("LABEL_STATE_UPDATE_SPEED"),
                    speed, float_size, total_size));
                UpdateProgress(percent);
                m_file_size = -1;
                m_file_size_wrote = -1;

            }
        }
    }

    public static AndroidJavaObject GetAndroidActivity()
    {
        AndroidJavaClass clazz = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        return clazz.GetStatic<AndroidJavaObject>("currentActivity");
    }

    public static NetState GetNetState()
    {
        return (NetState)GetAndroidActivity().Call<int>("GetNetState");
    }

    public static void OnBackKeyDown()
    {
        ZSInterface.Dispatch(ZSInterface.SdkFuncID.HANDLE_PRESS_ESC,new string[]{});
    }

    public class AssetBundleHolder
    {
        public AssetBundle assetBundle;
    }

    private class ZipFileData
    {
        public int filenum;
        public int filepos;
        public string filename;
    }

    private class ExitDialogClickListener : AndroidJavaProxy
    {
        public ExitDialogClickListener()
            : base("android.content.DialogInterface$OnClickListener")
        {
        }

        public void onClick(AndroidJavaObject dialog, int id)
        {
            if (id == -1)
            {
                GetAndroidActivity().Call("Exit");
            }
        }
    }

    private class UpdateDialogClickListener : AndroidJavaProxy
    {
        public UpdateDialogClickListener()
            : base("android.content.DialogInterface$OnClickListener")
        {
        }

        public void onClick(AndroidJavaObject dialog, int id)
        {
            if (id == -1)
            {
                Application.OpenURL(m_url_program);
            }
            GetAndroidActivity().Call("Exit");
        }
    }

    private class PathErrorDialogClickListener : AndroidJavaProxy
    {
        public PathErrorDialogClickListener()
            : base("android.content.DialogInterface$OnClickListener")
        {
        }

        public void onClick(AndroidJavaObject dialog, int id)
        {
            GetAndroidActivity().Call("Exit");
        }
    }

    private void OpenDialogUpdateProgram()
    {
    }

    private void OnPressButton(GTUIEventDispatcher.Event e)
    {
        if (e.press_is_down)
        {
            m_dialog_button.mainTexture = Resources.Load<Texture2D>("ui/update/button_press");
        }
        else
        {
            m_dialog_button.mainTexture = Resources.Load<Texture2D>("ui/update/button");
        }
    }

    private void OnClickButton()
    {
        m_dialog.SetActive(false);

        if (nomore_memory)
        {
            nomore_memory = false;
            Application.Quit();
            return;
        }

        if (m_RetryJson)
        {
            m_RetryJson = false;
            StartCoroutine(RequestVersion());
            return;
        }
        
        if (m_retry)
        {
            m_retry = false;
            if (m_update)
            {
                DownloadPackage(m_downloading_index);
            }
            else
            {
                StartCoroutine(RequestVersion());
            }
        }
        else
        {
            UserActionUploader.uploadAction(UserActionUploader.Action.UpdateBegin, new string[] { });
            m_to_download_ok = true;
        }
    }

    int frame = 0;
    void Update()
    {
        if (m_to_logo_fade_out)
        {
            if (frame < 2) frame++;
            else
            {
                m_update_cover.gameObject.SetActive(false);

                OnUpdateFadeInDone();

                OnShowUpdate();
                m_to_logo_fade_out = false;
                frame = 0;
            }
        }

        if (m_to_request)
        {
            m_to_request = false;
            StartCoroutine(RequestVersion());
        }

        if (m_error)
        {
            m_error = false;
            m_retry = true;
            {
                m_dialog_label_title.gameObject.SetActive(false);
                m_dialog_label_size.gameObject.SetActive(false);
                m_dialog_label_netstate.gameObject.SetActive(false);
                m_dialog_label_one_text.text = Localization.Get("LABEL_ERROR_RETRY");
                m_dialog_label_one_text.gameObject.SetActive(true);
                m_dialog_label_button.text = Localization.Get("LABEL_BUTTON_RETRY");
                m_dialog.SetActive(true);
            }
        }

        if (m_error_download)
        {
            m_error_download = false;
            m_retry = true;
            m_dialog_label_title.gameObject.SetActive(false);
            m_dialog_label_size.gameObject.SetActive(false);
            m_dialog_label_netstate.gameObject.SetActive(false);
            m_dialog_label_one_text.text = Localization.Get("LABEL_ERROR_DOWNLOAD");
            m_dialog_label_one_text.gameObject.SetActive(true);
            m_dialog_label_button.text = Localization.Get("LABEL_BUTTON_RETRY");
            m_dialog.SetActive(true);
        }

        if (m_to_download)
        {
            m_to_download = false;
            if (m_size_total <= 0 && !m_update_program)
            {
                m_update = false;
            }
            if (appExamineType == 1)
            {
                Debug.Log("jump update!!!!");
                m_update = false;
            }
            if (m_update)
            {
                if (m_update_program)
                {
                    m_dialog_label_title.gameObject.SetActive(false);
					m_dialog_label_size.gameObject.SetActive(false);
					m_dialog_label_netstate.gameObject.SetActive(false);
					m_dialog_label_one_text.text = Localization.Get("LABEL_UPDATE_PROGRAM");
					m_dialog_label_one_text.gameObject.SetActive(true);
                }
                else
                {
                    m_dialog_label_title.gameObject.SetActive(true);
					m_dialog_label_size.gameObject.SetActive(true);
					switch(GetNetState())
					{
						case NetState.Wifi:
							m_dialog_label_netstate.text = Localization.Get("LABEL_2_WIFI");
							break;
						case NetState.Mobile:
							m_dialog_label_netstate.text = Localization.Get("LABEL_2_MOBILE");
						break;
						case NetState.None:
							m_dialog_label_netstate.text = string.Empty;
						break;
					}
					m_dialog_label_netstate.gameObject.SetActive(true);
					m_dialog_label_one_text.gameObject.SetActive(false);
                }
                m_dialog_label_button.text = Localization.Get("LABEL_BUTTON_UPDATE");
                m_dialog.SetActive(true);
            }
            else
            {
                m_to_download_ok = true;
            }
        }

        if (m_to_download_ok)
        {
            m_to_download_ok = false;
            if (m_update)
            {
                if (m_update_program)
                {
                    Application.OpenURL(m_url_program);
                }
                else
                {
                    DownloadPackages();
                }
            }
            else
            {
                UserActionUploader.uploadAction(UserActionUploader.Action.UpdateBegin);
                UserActionUploader.uploadAction(UserActionUploader.Action.UpdateEnd);
                UpdateLabel(Localization.Get("LABEL_STATE_NEWEST_VERSION"));
                m_to_load_level = true;
            }
        }

        if(m_one_file_done)
        {
            m_one_file_done = false;
            StartCoroutine(OnOneFileDone());
        }

        if (m_to_load_level)
        {
            m_to_load_level = false;

            OnLoadLevel();
        }
        UpdateFileSize();
    }

    private void OnLoadLevel()
    {
        Application.targetFrameRate = -1;
        Application.LoadLevel("defenders");
    }

    private void OnDestroy()
    {
        GTFileDownloader.Abort();
    }
}
