/*
 * Attached to each frame-picking button, this loads that frame's asset bundle on click and builds
 * two copies: one under faceObject to wear, and a hidden one in the info area. It chooses which
 * copy is shown by moving frames between camera layers. Click records the pick, sets the scroll
 * direction and the header data, then starts LoadObjOneByOne, which ends in ExchangeModel.
 * ExchangeModel either fills the split-screen slot chosen through WinIndex or swaps the single
 * worn frame held in temp. OnGUI scrolls the bar toward centring the button and enables the button
 * only when it is more than 20 pixels from the screen centre.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using LitJson;



//控制眼镜放在捕获区域
public class BundleGlass : MonoBehaviour {

    /// <summary>
    /// Names of every button clicked so far, with no duplicates; the list is shared by all
    /// instances.
    /// </summary>
    public static List<string> judgeInfoList= new List<string>();

    public static Transform nineScreen;
    public static Transform fourScreen;
    public GameObject GlassesObj;

    private GameObject glassesObj2;
    private bool canAddComponent;

    public static GameObject fourScreenTemp;

    /// <summary>
    /// The frame worn on layer 8 outside split-screen, or null before the first swap. ExchangeModel
    /// uses its name to hide its info copy when it is replaced.
    /// </summary>
    public static GameObject temp;
    /// <summary>
    /// Slot i holds the frame drawn on layer 9 + i in split-screen; OneToNine fills the slots and
    /// ExchangeModel replaces entries.
    /// </summary>
    public static GameObject[] nineScreenModel = new GameObject[9];
    public static GameObject[] fourScreenModel = new GameObject[4];

    /// <summary>
    /// canMove lets OnGUI call Move; toLeft picks whether Move raises or lowers the scrollbar;
    /// isClick is false while a bundle load is running.
    /// </summary>
    bool canMove;
    bool isClick;
    bool toLeft;

    Vector3 pos;
    Scrollbar scrollbar;

    public Transform root;

    public Material glassMat;
    public Material KuangMat;
    public Material iosKuangMat;

    /// <summary>
    /// Name of the frame picked most recently, set both by Click and by ExchangeModel.
    /// </summary>
    public static string takedGlassesName;

    public Transform roundTarget;


    // Use this for initialization
    void Start () {

        timer = 0;
        canMove = false;
        toLeft = false;
        canAddComponent = true;

        isClick = true;

        // The scene needs objects named SelectScrollbar, glasses and ShowArea; if one is missing,
        // Find returns null and the following access throws.
        scrollbar = GameObject.Find("SelectScrollbar").GetComponent<Scrollbar>();
        // The Button is added at runtime so that a tap runs Click; transition None keeps its look
        // unchanged when pressed.
        this.gameObject.AddComponent<Button>().onClick.AddListener(() => {
            Click();
        });
        gameObject.GetComponent<Button>().transition = Selectable.Transition.None;

        root = GameObject.Find("glasses").transform;
        roundTarget = GameObject.Find("ShowArea").transform;

    }

    // Update is called once per frame
    void Update () {

        if (RunScript.glassesList.Count > 0 && canAddComponent)
        {
            canAddComponent = false;
        }

    }

    float timer;
    private void LateUpdate()
    {
        timer += Time.deltaTime;
    }

    #region 换模型
    //通过窗口切换换模型
    public void ExchangeModel(GameObject obj)
    {
        Debug.Log("ExchangeModel:" + nineScreenModel[WinIndex.nineWinIndex]);

        takedGlassesName = obj.name;
        // nineWinIndex is used as an array index, so it must stay within 0..8 or the lookups
        // throw.
        if (nineScreen.gameObject.active)
        {
            Debug.Log(nineScreenModel[WinIndex.nineWinIndex] == null);
            // An empty slot just gives the frame layer 9 + index; for example, index 3 gives layer
            // 12, matching OneToNine's numbering.
            if (nineScreenModel[WinIndex.nineWinIndex] == null)
            {
                Debug.Log(WinIndex.nineWinIndex + " is Null");
                nineScreenModel[WinIndex.nineWinIndex] = obj;
                SetLayer(obj, 9 + WinIndex.nineWinIndex);
            }
            else
            {
                Debug.Log("UNNull");
                // The frame being replaced goes to layer 30, which this code uses for every frame
                // taken off display.
                SetLayer(nineScreenModel[WinIndex.nineWinIndex], 30);
                nineScreenModel[WinIndex.nineWinIndex] = obj;
                SetLayer(obj, 9 + WinIndex.nineWinIndex);
            }
        }
        else
        {
            // In single view, layer 8 holds the worn frame, and its copy in TakeAround.toInfoModel
            // is shown beside it; BuildforInfor keys that copy by name, so a name that is not
            // there throws.
            if (temp == null)
            {
                SetLayer(obj, 8);
                TakeAround.toInfoModel[obj.name].gameObject.SetActive(true);
                temp = obj;
            }
            else
            {
                // The old frame is parked and its info copy hidden before the new one takes layer
                // 8, so only one frame and one info copy stay visible.
                SetLayer(temp, 30);
                TakeAround.toInfoModel[temp.name].gameObject.SetActive(false);
                SetLayer(obj, 8);
                TakeAround.toInfoModel[obj.name].gameObject.SetActive(true);
                temp = obj;
            }
        }
    }

    /// <summary>
    /// Only the root and its first three children get the layer; deeper descendants keep theirs,
    /// and a frame with fewer than three children makes GetChild throw.
    /// </summary>
    void SetLayer(GameObject obj, int layer)
    {
        obj.layer = layer;
        obj.transform.GetChild(0).gameObject.layer = layer;
        obj.transform.GetChild(1).gameObject.layer = layer;
        obj.transform.GetChild(2).gameObject.layer = layer;
    }

    #endregion

    //通过选择按钮切模型
    public void Click()
    {
        if (!judgeInfoList.Contains(gameObject.name))
        {
            judgeInfoList.Add(gameObject.name);
        }
        // The button's x is compared with half the screen width. Left of centre lowers the
        // scrollbar value (toLeft false), right of centre raises it, and exactly centred stops
        // movement.
        if (gameObject.transform.position.x < Screen.width / 2)
        {
            canMove = true;
            toLeft = false;
        }
        else if (gameObject.transform.position.x > Screen.width / 2)
        {
            canMove = true;
            toLeft = true;
        }
        else
        {
            canMove = false;
        }

        // Copies the icon, name and price from the button's first three children into
        // SelectedGlasses' statics.
        SelectedGlasses.sprite = gameObject.transform.GetChild(0).GetComponent<Image>().sprite;
        SelectedGlasses.s_name = gameObject.transform.GetChild(1).GetComponent<Text>().text;
        SelectedGlasses.s_price = gameObject.transform.GetChild(2).GetComponent<Text>().text;

        //如果当前处于眼镜切换界面，切换时需将切换界面眼镜关闭
        if (root.GetChild(0).gameObject.active)
        {
            // Only child 0 is tested, but children 0 to 2 of root are hidden together.
            root.GetChild(0).gameObject.SetActive(false);
            root.GetChild(1).gameObject.SetActive(false);
            root.GetChild(2).gameObject.SetActive(false);
        }

        takedGlassesName = gameObject.name;
        Debug.Log("不显示第一幅眼镜！！！");
        // Bundles are read from persistentDataPath as file URLs, and the button's name is the
        // bundle file name without the .assetbundle suffix.
        StartCoroutine(LoadObjOneByOne("file://" + Application.persistentDataPath + "/", gameObject.name));

    }

    IEnumerator SetLoadImgFalse()
    {
        yield return new WaitForSeconds(2f);
        Destroy(loading);
    }

    public GameObject loadImg;
    GameObject loading;

    /// <summary>
    /// Loads a frame only when faceObject has no child of that name, so each model is downloaded
    /// and instantiated at most once. Either way the frame is then swapped in by ExchangeModel.
    /// While a load is under way, isClick is false and further clicks leave the swap to that load.
    /// </summary>
    IEnumerator LoadObjOneByOne(string path, string indexName)
    {
        if (!GameObject.Find("faceObject").transform.FindChild(indexName))
        {
            if (!isClick) yield break;
            isClick = false;
            string assetbundlePath = path + indexName + ".assetbundle";
            // RunScript.version, set from the JSON catalogue, is the cache version: the same
            // version reuses the cached bundle, and a different one downloads it again.
            WWW bundle = WWW.LoadFromCacheOrDownload(assetbundlePath, RunScript.version);
            yield return bundle;

            //实例化三个零件

            glassesObj2 = Instantiate(bundle.assetBundle.mainAsset) as GameObject;
            // Unity appends "(Clone)" on Instantiate. Cutting at '(' gives back the bundle name,
            // and the lookups by name in faceObject and toInfoModel depend on it.
            glassesObj2.name = glassesObj2.name.Split('(')[0];
            GlassesObj = glassesObj2;
            glassesObj2.transform.parent = GameObject.Find("faceObject").transform;
            glassesObj2.transform.position = root.transform.position;
            glassesObj2.transform.localScale = new Vector3(105, 105, 105);

            //修改镜框的显示方式为透贴  
            Texture t = glassesObj2.transform.FindChild("Plane006").GetComponent<Renderer>().material.mainTexture;

            // The frame mesh Plane006 keeps its texture but gets a copy of KuangMat switched to
            // alpha blending, while the lens meshes Sphere001 and Sphere002 share glassMat. These
            // child names must exist, or FindChild returns null and the access throws.
            Material mat=new Material(KuangMat);
            mat.mainTexture = t;
            mat = SetRendering(mat);

            glassesObj2.transform.FindChild("Plane006").GetComponent<Renderer>().material = mat;
            glassesObj2.transform.FindChild("Plane006").GetComponent<Renderer>().material.mainTexture.filterMode = FilterMode.Trilinear;

            //修改镜片材质
            glassesObj2.transform.FindChild("Sphere001").GetComponent<Renderer>().material = glassMat;
            glassesObj2.transform.FindChild("Sphere002").GetComponent<Renderer>().material = glassMat;

            //修改层级data
            if (RunScript.glassesList.Count==0)
            {
                // Only the very first loaded frame goes straight onto layer 8 here; later ones
                // keep their bundle layers until ExchangeModel sets them.
                glassesObj2.transform.FindChild("Plane006").gameObject.layer = 8;
                glassesObj2.transform.FindChild("Sphere001").gameObject.layer = 8;
                glassesObj2.transform.FindChild("Sphere002").gameObject.layer = 8;
            }

            glassesObj2.transform.rotation = Quaternion.identity;
            // This must run before ExchangeModel, since the split screen and JudgeIsOn index the
            // loaded frames by their order.
            RunScript.glassesList.Add(glassesObj2.transform);
            BuildforInfor(glassesObj2, roundTarget);

            // A CreatEWMtoMarket must exist in the scene, since FindObjectOfType returns null
            // otherwise.
            FindObjectOfType<CreatEWMtoMarket>().BuildMyEWM(indexName);

            // Unload(false) frees the bundle data but keeps the instantiated objects and the
            // assets they use.
            bundle.assetBundle.Unload(false);
            bundle.Dispose();
            isClick = true;
        }
        // Both paths end here; on a repeat click, glassesObj2 still holds the instance this button
        // stored on its last load.
        ExchangeModel(glassesObj2);
    }

    /// <summary>
    /// Sets blend properties for transparency: source alpha over one minus source alpha, no depth
    /// writes, only the alpha-blend keyword on, and render queue 3000, which is Unity's Transparent
    /// queue.
    /// </summary>
    Material SetRendering(Material material)
    {
        material.SetInt("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.SrcAlpha);
        material.SetInt("_DstBlend", (int)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha);
        material.SetInt("_ZWrite", 0);
        material.DisableKeyword("_ALPHATEST_ON");
        material.EnableKeyword("_ALPHABLEND_ON");
        material.DisableKeyword("_ALPHAPREMULTIPLY_ON");
        material.renderQueue = 3000;
        return material;
    }

    /// <summary>
    /// Clones the worn frame into the info area under targetPos. The first child's shader becomes
    /// Sprites/Default, the frame texture gets trilinear filtering and aniso level 16, and rotation
    /// (0,1,0,0) turns the clone 180 degrees about Y. The clone is registered by name in
    /// TakeAround.toInfoModel, so a repeated name makes Dictionary.Add throw; it then stays hidden
    /// until ExchangeModel shows it.
    /// </summary>
    void BuildforInfor(GameObject obj, Transform targetPos)
    {
        // This local temp shadows the static temp field, which stays untouched here.
        GameObject temp = Instantiate(obj);
        temp.name = obj.name;
        temp.transform.SetParent(targetPos);
        temp.transform.GetChild(0).GetComponent<Renderer>().material.mainTexture.filterMode = FilterMode.Trilinear;
        //设置标签和环面的渲染方式
        temp.transform.GetChild(0).GetComponent<Renderer>().material.shader = Shader.Find("Sprites/Default");
        temp.transform.FindChild("Plane006").GetComponent<Renderer>().material.mainTexture.filterMode = FilterMode.Trilinear;

        temp.transform.FindChild("Plane006").GetComponent<Renderer>().material.mainTexture.anisoLevel = 16;

        temp.transform.position = targetPos.position;
        temp.transform.localScale = obj.transform.localScale;
        
        temp.transform.rotation = new Quaternion(0, 1, 0, 0);
        TakeAround.toInfoModel.Add(obj.name, temp.transform);

        RunScript.infoGlassList.Add(temp);
        
        temp.SetActive(false);
    }

    /// <summary>
    /// Each call moves the scrollbar by 0.005 and stops once the button crosses screen centre or
    /// the bar reaches an end; for example, going from 0.5 to 1.0 takes 100 calls. pos records
    /// where the button stopped.
    /// </summary>
    void Move()
    {
        if (toLeft)
        {
            if (scrollbar.value < 1)
            {
                scrollbar.value += 0.005f;
                if (gameObject.transform.position.x <= Screen.width / 2)
                {
                    pos = gameObject.transform.position;
                    canMove = false;
                }
            }
            else
            {
                canMove = false;
            }
        }
        else
        {
            if (scrollbar.value > 0)
            {
                scrollbar.value -= 0.005f;
                if (gameObject.transform.position.x >= Screen.width / 2)
                {
                    pos = gameObject.transform.position;
                    canMove = false;
                }
            }
            else
            {
                canMove = false;
            }
        }
    }
    
    private void OnGUI()
    {
        // While no icons are listed, every OnGUI call clicks this button and swaps to GlassesObj,
        // which has to be set already.
        if (RunScript.glassesIconList.Count < 1)
        {
            Click();
            Debug.Log("-------------Clicked:" + GlassesObj.name);
            ExchangeModel(GlassesObj);
        }

        //根据移动位置判断是否可点
        if (Mathf.Abs(gameObject.transform.position.x - Screen.width / 2) > 20)
        {
            // Taps work only while the button is more than 20 pixels from screen centre; inside
            // that band the Button is disabled.
            if (gameObject.GetComponent<Button>() != null)
            {
                gameObject.GetComponent<Button>().enabled = true;
            }
        }
        else
        {
            if (gameObject.GetComponent<Button>() != null)
            {
                gameObject.GetComponent<Button>().enabled = false;
            }
        }

        //判断是否可移动
        if (canMove)
        {
            // canMove is checked again before each of the four Move calls, so one OnGUI call can
            // move the bar by up to 0.02, and OnGUI may run several times per frame.
            Move();
        }

        if (canMove)
        {
            Move();
        }

        if (canMove)
        {
            Move();
        }

        if (canMove)
        {
            Move();
        }
    }
}
