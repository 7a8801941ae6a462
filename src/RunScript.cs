/*
 * Builds the frame catalogue from the shared glassesDic and glassesName. Once names are present,
 * Update creates one icon tile per dictionary entry under GlassesIconZone, and the SetIcon
 * coroutine loads each tile's picture from a PNG in the persistent data path. The GridLayoutGroup
 * on needLayout is switched on only briefly after changes, so tiles get placed and then stay
 * fixed, while needLayout and ImageBG are sized to the entry count every frame. Other coroutines
 * load frame models from asset bundles, swap their materials and parent them in the scene. The
 * first tile loaded also publishes its sprite, label and price text to SelectedGlasses.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using ZXing;
using LitJson;

public class RunScript : MonoBehaviour {

    /// <summary>
    /// Each list is read by position: [0] becomes the tile label, [1] is shown after a ￥ sign, and
    /// [2] is the icon file name without .png, so every list needs at least three items.
    /// </summary>
    public static Dictionary<string ,List<string>> glassesDic = new Dictionary<string, List<string>>();
    public static Dictionary<string, Image> toMarketEWM = new Dictionary<string, Image>();
    /// <summary>
    /// Update reads this by the same index that counts up to glassesDic.Count, so it must hold at
    /// least that many names, and each name must also be a key of glassesDic.
    /// </summary>
    public static List<string> glassesName = new List<string>();
    public GameObject allUI; 
    private string[] glasses;
    private Transform[] myGlasses;
    public GameObject root;
    public Material glassMat;
    public static string GlassesName = "RG_9014_C3";
    public static List<Transform> glassesList = new List<Transform>();
    public static List<Image> glassesIconList = new List<Image>();
    public static List<GameObject> infoGlassList = new List<GameObject>();

    /// <summary>
    /// Static handle to the scene object named zhe; Awake shows it and Update hides it once more
    /// than three icon tiles exist.
    /// </summary>
    public static GameObject zhe;
    int glassesNum;
    public static int version = 0;
    public Material KuangMat;
    public Image GlassesIcon;
    public GameObject needLayout;
    public Transform roundTarget;
    float stopLayoutTimer;
    bool canBuild;
    /// <summary>
    /// Static latch: once it is true, Update builds no more tiles. Setting it back to false makes
    /// the next Update add a full new set on top of those already in glassesIconList.
    /// </summary>
    public static bool isBuild;
    float timer;
    private void Awake() {
        // GameObject.Find only sees active objects, so if no active object is named zhe this
        // returns null and the next line throws.
        zhe = GameObject.Find("zhe");
        zhe.SetActive(true);
    }
    void Start () {
        canBuild = false;
        isBuild = false;
        Application.targetFrameRate = 30;
    }
	
	// Update is called once per frame
	void Update () {
        if(glassesIconList.Count>3) {
            zhe.SetActive(false);
        }
        if(glassesName.Count>0) {
            canBuild = true;
        }
        else {
            canBuild = false;
        }
        if(canBuild && !isBuild) {
                // The finally block runs even when LoadGlassesIcon throws, for instance on a name
                // missing from glassesDic. In that case isBuild is still set, and the exception
                // then leaves Update with no retry on later frames.
                for(int i = 0;i < glassesDic.Count;i++) {
                try {
                    LoadGlassesIcon("file://" + Application.persistentDataPath + "/", glassesName[i]);
                }
                finally {
                    // Turns the grid back on after LoadGlassesIcon switched it off, so the new
                    // tiles get placed. The timer below switches it off again.
                    stopLayoutTimer = 0;
                    needLayout.GetComponent<RectTransform>().localScale = new Vector3(1,1,1);
                    needLayout.GetComponent<RectTransform>().anchoredPosition = new Vector2(0,0);
                    needLayout.GetComponent<GridLayoutGroup>().enabled = true;
                    glassesNum = 0;
                    isBuild = true;
                }

            }
        }

        // Once enabled, the grid is turned off again after 0.2 s of summed frame time, about six
        // frames at the 30 fps set in Start, which keeps tile positions fixed afterwards.
        if(needLayout.GetComponent<GridLayoutGroup>().enabled) {
            stopLayoutTimer += Time.deltaTime;
            if(stopLayoutTimer > 0.2f) {
                needLayout.GetComponent<GridLayoutGroup>().enabled = false;
                stopLayoutTimer = 0;
            }
        }

        // Width grows with the entry count at a fixed height of 310, set every frame: three
        // entries give (3 + 1) * 2 * 390 + 1536 = 4656.
        needLayout.GetComponent<RectTransform>().sizeDelta = new Vector2((glassesDic.Count + 1) * 2 * 390 + 1536,310);
        if(!needLayout.GetComponent<GridLayoutGroup>().enabled && allUI.active) {
            // ImageBG follows needLayout's size and position only while the grid is off and allUI
            // is active, so it does not move during the brief layout pass.
            GameObject.Find("ImageBG").GetComponent<RectTransform>().sizeDelta = new Vector2((glassesDic.Count + 1) * 2 * 390 + 1536,310);
            GameObject.Find("ImageBG").GetComponent<RectTransform>().position = needLayout.GetComponent<RectTransform>().position;
        }
	}


    void BuildAsset(string name) {
        // Sizes myGlasses to one slot per comma-separated name, which LoadALLGameObject then fills
        // by index.
        string[] splits = name.Split(',');
        myGlasses = new Transform[splits.Length];
        for(int i = 0;i < splits.Length;i++) {

        }
    }
    /// <summary>
    /// Loads an uncached bundle and, for each GameObject asset, makes the model plus a matching
    /// tile under GlassesImage linked through BundleGlass. Yielding the model hands control back
    /// until the next frame, so one model is set up per frame.
    /// </summary>
    IEnumerator LoadMainUnity5(string path) {
        Debug.Log("Building");
        WWW bundle = new WWW(path);
        yield return bundle;
        Object[] obj = bundle.assetBundle.LoadAllAssets();
        foreach(var ob in obj) {
            Debug.Log(ob.GetType());
            if(ob.GetType() == typeof(GameObject)) {
                GameObject o = (GameObject)Instantiate(ob);
                // Instantiate adds a (Clone) suffix; splitting at the first '(' restores the asset
                // name, e.g. RG_9014_C3(Clone) becomes RG_9014_C3.
                o.name = o.name.Split('(')[0];
                Image glassesImg = Image.Instantiate(GlassesIcon);
                glassesImg.transform.SetParent(GameObject.Find("GlassesImage").transform);
                glassesImg.GetComponent<BundleGlass>().GlassesObj = o;
                o.transform.SetParent(GameObject.Find("faceObject").transform);
                o.transform.position = root.transform.position;
                o.transform.localScale = new Vector3(95,95,95);
                Debug.Log(o.name);
                o.SetActive(true);
                // The model must have children named Plane006, Sphere001 and Sphere002, or
                // FindChild returns null and the chain throws. Plane006 keeps its texture but gets
                // a fresh copy of KuangMat that carries it.
                o.transform.FindChild("Plane006").GetComponent<Renderer>().material.shader = Shader.Find("Standard");
                Texture t = o.transform.FindChild("Plane006").GetComponent<Renderer>().material.mainTexture;
                Material mat = new Material(KuangMat);
                mat.mainTexture = t;
                o.transform.FindChild("Plane006").GetComponent<Renderer>().material = mat;
                // Both lenses share the glassMat asset itself, so any change to it shows on every
                // loaded model.
                o.transform.FindChild("Sphere001").GetComponent<Renderer>().material = glassMat;
                o.transform.FindChild("Sphere002").GetComponent<Renderer>().material = glassMat;
                o.transform.FindChild("Sphere001").gameObject.layer = 8;
                o.transform.FindChild("Sphere002").gameObject.layer = 8;
                o.transform.rotation = Quaternion.identity;
                glassesList.Add(o.transform);
                yield return o;
            }
        }
        // Unload(false) drops the bundle data but leaves the models already instantiated in the
        // scene.
        bundle.assetBundle.Unload(false);
        bundle.Dispose();
    }
    void LoadGlassesIcon(string path,string name) {
        // The tile is added with the grid enabled, and the grid is disabled again at the end of
        // this call. Update's finally block then re-enables it for the timed layout pass.
        needLayout.GetComponent<GridLayoutGroup>().enabled = true;
        // The file name comes from the entry's third value, so an entry whose [2] is a is read
        // from the given folder as a.png.
        string iconPath = path + glassesDic[name][2] + ".png";
        Image glassesIcon = Image.Instantiate(GlassesIcon);
        glassesIcon.transform.SetParent(GameObject.Find("GlassesIconZone").transform);
        glassesIcon.name = name;
        // SetParent keeps the world transform by default, which can change the local scale, so the
        // scale is reset to 1.
        glassesIcon.GetComponent<RectTransform>().localScale = new Vector3(1,1,1);
        // The tile is added before SetIcon starts because SetIcon checks the list count before its
        // first yield, so the first tile sees a count of 1.
        glassesIconList.Add(glassesIcon);
        StartCoroutine(SetIcon(iconPath, glassesIcon.transform.GetChild(0).GetComponent<Image>()));
        glassesIcon.transform.GetChild(1).GetComponent<Text>().text = glassesDic[name][0];
        glassesIcon.transform.GetChild(2).GetComponent<Text>().text = "￥" + glassesDic[name][1];
        needLayout.GetComponent<GridLayoutGroup>().enabled = false;
    }
   
    IEnumerator LoadALLGameObject(string path,string[] glassesNames) {
        // The bundle is cached under version 2, and a different number forces a new download.
        // myGlasses must already hold at least glassesNames.Length slots.
        WWW bundle = WWW.LoadFromCacheOrDownload(path,2);
        Debug.Log(bundle.GetHashCode());
        yield return bundle;
        for(int i =0;i<glassesNames.Length;i++) {
            // If a name is not in the bundle, LoadAsset returns no GameObject and this
            // instantiation fails, which ends the coroutine.
            GameObject goe = Instantiate(bundle.assetBundle.LoadAsset(glassesNames[i])) as GameObject;
            goe.name = glassesNames[i];
            myGlasses[i] = goe.transform;
            // Each model is moved under Parent at root's position, with the same scale of 95 that
            // LoadMainUnity5 uses.
            myGlasses[i].SetParent(GameObject.Find("Parent").transform);
            myGlasses[i].position = root.transform.position;
            myGlasses[i].localScale = new Vector3(95, 95, 95);
            yield return goe;
        }


        bundle.assetBundle.Unload(false);
        bundle.Dispose();
    }
    /// <summary>
    /// Copies a frame under targetPos for the info view and registers it in TakeAround.toInfoModel
    /// by name. Dictionary.Add throws if that name is already present.
    /// </summary>
    void BuildforInfor(GameObject obj,Transform targetPos) {
        GameObject tempObj = Instantiate<GameObject>(obj);
        tempObj.name = obj.name;
        tempObj.transform.SetParent(targetPos);
        // The first child must have a renderer with a texture. Reading .material gives this copy
        // its own material instance for the shader change, but filterMode and anisoLevel are set
        // on the texture itself, which the original's material also uses.
        tempObj.transform.GetChild(0).GetComponent<Renderer>().material.mainTexture.filterMode = FilterMode.Trilinear;
        tempObj.transform.GetChild(0).GetComponent<Renderer>().material.shader = Shader.Find("Sprites/Default");
        tempObj.transform.FindChild("Plane006").GetComponent<Renderer>().material.mainTexture.filterMode = FilterMode.Trilinear;
        tempObj.transform.FindChild("Plane006").GetComponent<Renderer>().material.mainTexture.anisoLevel = 16;
        tempObj.transform.position = targetPos.position;
        tempObj.transform.localScale = obj.transform.localScale;
        // (0, 1, 0, 0) is a half turn about the y axis, so the copy faces the opposite way from
        // identity.
        tempObj.transform.rotation = new Quaternion(0,1,0,0);
        TakeAround.toInfoModel.Add(obj.name, tempObj.transform);
        infoGlassList.Add(tempObj);
        tempObj.SetActive(false);
    }
    /// <summary>
    /// The count test runs synchronously inside StartCoroutine, before the first yield. Only the
    /// tile added while the list held one entry takes the first branch and publishes to
    /// SelectedGlasses.
    /// </summary>
    IEnumerator SetIcon(string path, Image icon) {
        if(glassesIconList.Count == 1) {
            WWW bundle = new WWW(path);
            yield return bundle;
            Texture2D texture = bundle.texture;
            bundle.Dispose();
            // Every tile starts with the prefab's sprite, whose texture is shared and stays.
            if (icon.sprite != GlassesIcon.transform.GetChild(0).GetComponent<Image>().sprite) DestroyImmediate(icon.sprite.texture, true);
            // Only a 388 by 367 pixel area from the bottom-left corner is used, pivoted at its
            // centre; a smaller downloaded image makes Sprite.Create fail.
            Sprite sp = Sprite.Create(texture, new Rect(0, 0, 388, 367),new Vector2(0.5f,0.5f));
            icon.sprite = sp;
            // SelectedGlasses notices the new sprite in its Update and copies it together with
            // s_name and s_price. All three are set in this same step, so they are never shown out
            // of step.
            SelectedGlasses.sprite = sp;
            texture = null;
            Resources.UnloadUnusedAssets();
            SelectedGlasses.s_name = glassesIconList[0].transform.GetChild(1).GetComponent<Text>().text;
            SelectedGlasses.s_price = glassesIconList[0].transform.GetChild(2).GetComponent<Text>().text;
        }
        else {
            WWW bundle = new WWW(path);
            yield return bundle;
            Texture2D texture = bundle.texture;
            bundle.Dispose();
            if (icon.sprite != GlassesIcon.transform.GetChild(0).GetComponent<Image>().sprite) DestroyImmediate(icon.sprite.texture, true);
            Sprite sp = Sprite.Create(texture, new Rect(0, 0, 388, 367),new Vector2(0.5f,0.5f));
            icon.sprite = sp;
            texture = null;
            Resources.UnloadUnusedAssets();
        }
    }
    /// <summary>
    /// Sets the blend factors, the depth-write flag, the keywords and queue 3000 that the Standard
    /// shader uses for alpha blending. The changes go on the passed material itself, which is then
    /// returned.
    /// </summary>
    Material SetRendering(Material material) {

        material.SetInt("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.SrcAlpha);
        material.SetInt("_DstBlend", (int)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha);
        material.SetInt("_ZWrite", 0);
        material.DisableKeyword("_ALPHATEST_ON");
        material.EnableKeyword("_ALPHABLEND_ON");
        material.DisableKeyword("_ALPHAPREMULTIPLY_ON");
        material.renderQueue = 3000;

       

        return material;
    }
}
