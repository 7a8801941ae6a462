/*
 * Holds catalogue JSON and loads it into the static RunScript collections, then tears it all down
 * on request. ShowMessage parses a numeric 'version' and a 'glassesInfo' array, records each
 * assetbundleName in RunScript.glassesName and the other four fields in RunScript.glassesDic, then
 * turns on three children of root. ClearItem("clear") leaves split-screen mode, runs DestroyIcon
 * to destroy spawned objects and empty the shared collections, and hides infoWin and xiangceWin. A
 * catalogue must be cleared this way before ShowMessage loads another.
 */
using UnityEngine;
using LitJson;
using System.Collections.Generic;

public class GetMessage : MonoBehaviour {
     /// <summary>
     /// Embedded catalogue of 24 entries, goodId '1' to '24', in the shape ShowMessage reads;
     /// filled in Start.
     /// </summary>
     string textString;
     /// <summary>
     /// Second embedded catalogue holding the last 17 entries of textString (goodId '8' to '24'),
     /// in the same layout.
     /// </summary>
     string textstr2;
     bool isClick;
    /// <summary>
    /// Parent of the spawned icons; DestroyIcon destroys all of its children except the first.
    /// </summary>
    public GameObject iconParent;
    /// <summary>
    /// Parent of the QR images; DestroyIcon destroys every child it has.
    /// </summary>
    public GameObject ewmParent;
    /// <summary>
    /// infoWin and xiangceWin are only hidden by CloseInfoOrGalle, never destroyed.
    /// </summary>
    public GameObject infoWin;
    public GameObject xiangceWin;
    /// <summary>
    /// Any inspector value is replaced in Start by the object named "glasses"; ShowMessage needs it
    /// to have at least three children.
    /// </summary>
    public Transform root;
    public Transform NineWindowsRoot;
	// Use this for initialization
	void Start () {
       
        isClick=false;
        // GameObject.Find only finds active objects and returns null otherwise, and reading
        // .transform then throws, so "glasses" must exist and be active at Start.
        root = GameObject.Find("glasses").transform;
        // Single-quoted JSON; each entry carries assetbundleName, glassesIConName, glassesName,
        // goodId and price, all as strings.
        textString =
@"{
    'version':2,
    'glassesInfo': [
        {
            'assetbundleName': 'CL92033_H01',
            'glassesIConName': '1475018061530861591',
            'glassesName': 'Romeo Gigli CL92033_H01/C2',
            'goodId': '1',
            'price': '580.0'
        },
        {
            'assetbundleName': 'RG_9015_C1',
            'glassesIConName': '1475016277259913339',
            'glassesName': 'Romeo Gigli RG9015/C1',
            'goodId': '2',
            'price': '580.0'
        },
        {
            'assetbundleName': 'RG_9014_C3',
            'glassesIConName': '1475016124434450934',
            'glassesName': 'Romeo Gigli RG9014/C3',
            'goodId': '3',
            'price': '580.0'
        },
        {
            'assetbundleName': 'RG_9014_C2',
            'glassesIConName': '1475039243881304677',
            'glassesName': 'Romeo Gigli RG9014/C2',
            'goodId': '4',
            'price': '580.0'
        },
        {
            'assetbundleName': 'RG_9013_C3',
            'glassesIConName': '1475015898469822462',
            'glassesName': 'Romeo Gigli RG9013/C3',
            'goodId': '5',
            'price': '580.0'
        },
        {
            'assetbundleName': 'RG_9013_C2',
            'glassesIConName': '1475015824918366829',
            'glassesName': 'Romeo Gigli RG9013/C2',
            'goodId': '6',
            'price': '580.0'
        },
        {
            'assetbundleName': 'RG_9013_C1',
            'glassesIConName': '1475015725420565257',
            'glassesName': 'Romeo Gigli RG9013/C1',
            'goodId': '7',
            'price': '580.0'
        },
 {
            'assetbundleName': 'RG_9012_C3',
            'glassesIConName': '1475015666626419036',
            'glassesName': 'Romeo Gigli RG9012/C3',
            'goodId': '8',
            'price': '580.0'
        },
        
        {
            'assetbundleName': 'RG_9012_C1',
            'glassesIConName': '1475015535012055414',
            'glassesName': 'Romeo Gigli RG9012/C1',
            'goodId': '9',
            'price': '580.0'
        },
        {
            'assetbundleName': 'RG_9011_C3',
            'glassesIConName': '1475015442131867442',
            'glassesName': 'Romeo Gigli RG9011/C3',
            'goodId': '10',
            'price': '580.0'
        },
        {
            'assetbundleName': 'RG_9011_C2',
            'glassesIConName': '1475015382069394585',
            'glassesName': 'Romeo Gigli RG9011/C2',
            'goodId': '11',
            'price': '580.0'
        },
        {
            'assetbundleName': 'RG_9011_C1',
            'glassesIConName': '1475015297346443192',
            'glassesName': 'Romeo Gigli RG9011/C1',
            'goodId': '12',
            'price': '580.0'
        },
        {
            'assetbundleName': 'RG_9010_C3',
            'glassesIConName': '1475015221820363030',
            'glassesName': 'Romeo Gigli RG9010/C3',
            'goodId': '13',
            'price': '580.0'
        },
        {
            'assetbundleName': 'RG_9010_C1',
            'glassesIConName': '1475015142201402800',
            'glassesName': 'Romeo Gigli RG9010/C1',
            'goodId': '14',
            'price': '580.0'
        },
        {
            'assetbundleName': 'RG_8120_C4',
            'glassesIConName': '1475014860735453706',
            'glassesName': 'Romeo Gigli RG8120/C4',
            'goodId': '15',
            'price': '880.0'
        },
        {
            'assetbundleName': 'RG_8120_C2',
            'glassesIConName': '1475013723204623408',
            'glassesName': 'Romeo Gigli RG8120/C2',
            'goodId': '16',
            'price': '880.0'
        },
        {
            'assetbundleName': 'RG_8121_C4',
            'glassesIConName': '1475014997145030043',
            'glassesName': 'Romeo Gigli RG8121/C4',
            'goodId': '17',
            'price': '880.0'
        },
        {
            'assetbundleName': 'RG_8121_C1',
            'glassesIConName': '1475014920931510168',
            'glassesName': 'Romeo Gigli RG8121/C1',
            'goodId': '18',
            'price': '880.0'
        },
        {
            'assetbundleName': 'RG_8124_C4',
            'glassesIConName': '1475015096633569147',
            'glassesName': 'Romeo Gigli RG8124/C4',
            'goodId': '19',
            'price': '880.0'
        },
        {
            'assetbundleName': 'RG_8124_C1',
            'glassesIConName': '1475015046036047605',
            'glassesName': 'Romeo Gigli RG8124/C1',
            'goodId': '20',
            'price': '880.0'
        },
        {
            'assetbundleName': 'RG_8038_C2',
            'glassesIConName': '1475013291196568699',
            'glassesName': 'Romeo Gigli RG8038/C2',
            'goodId': '21',
            'price': '580.0'
        },
        {
            'assetbundleName': 'RG_8038_C1',
            'glassesIConName': '1475013233117738543',
            'glassesName': 'Romeo Gigli RG8038/C1',
            'goodId': '22',
            'price': '580.0'
        },
        {
            'assetbundleName': 'RG_8037_C5',
            'glassesIConName': '1475013182993512813',
            'glassesName': 'Romeo Gigli RG8037/C5',
            'goodId': '23',
            'price': '580.0'
        },
        {
            'assetbundleName': 'RG_8037_C2',
            'glassesIConName': '1475013034692969695',
            'glassesName': 'Romeo Gigli RG8037/C2',
            'goodId': '24',
            'price': '580.0'
        }
    ]
}";

        // Same layout as textString, with 'version' 2 and entries starting at goodId '8'.
        textstr2 =
@"{
    'version':2,
    'glassesInfo': [
        {
            'assetbundleName': 'RG_9012_C3',
            'glassesIConName': '1475015666626419036',
            'glassesName': 'Romeo Gigli RG9012/C3',
            'goodId': '8',
            'price': '580.0'
        },
        
        {
            'assetbundleName': 'RG_9012_C1',
            'glassesIConName': '1475015535012055414',
            'glassesName': 'Romeo Gigli RG9012/C1',
            'goodId': '9',
            'price': '580.0'
        },
        {
            'assetbundleName': 'RG_9011_C3',
            'glassesIConName': '1475015442131867442',
            'glassesName': 'Romeo Gigli RG9011/C3',
            'goodId': '10',
            'price': '580.0'
        },
        {
            'assetbundleName': 'RG_9011_C2',
            'glassesIConName': '1475015382069394585',
            'glassesName': 'Romeo Gigli RG9011/C2',
            'goodId': '11',
            'price': '580.0'
        },
        {
            'assetbundleName': 'RG_9011_C1',
            'glassesIConName': '1475015297346443192',
            'glassesName': 'Romeo Gigli RG9011/C1',
            'goodId': '12',
            'price': '580.0'
        },
        {
            'assetbundleName': 'RG_9010_C3',
            'glassesIConName': '1475015221820363030',
            'glassesName': 'Romeo Gigli RG9010/C3',
            'goodId': '13',
            'price': '580.0'
        },
        {
            'assetbundleName': 'RG_9010_C1',
            'glassesIConName': '1475015142201402800',
            'glassesName': 'Romeo Gigli RG9010/C1',
            'goodId': '14',
            'price': '580.0'
        },
        {
            'assetbundleName': 'RG_8120_C4',
            'glassesIConName': '1475014860735453706',
            'glassesName': 'Romeo Gigli RG8120/C4',
            'goodId': '15',
            'price': '880.0'
        },
        {
            'assetbundleName': 'RG_8120_C2',
            'glassesIConName': '1475013723204623408',
            'glassesName': 'Romeo Gigli RG8120/C2',
            'goodId': '16',
            'price': '880.0'
        },
        {
            'assetbundleName': 'RG_8121_C4',
            'glassesIConName': '1475014997145030043',
            'glassesName': 'Romeo Gigli RG8121/C4',
            'goodId': '17',
            'price': '880.0'
        },
        {
            'assetbundleName': 'RG_8121_C1',
            'glassesIConName': '1475014920931510168',
            'glassesName': 'Romeo Gigli RG8121/C1',
            'goodId': '18',
            'price': '880.0'
        },
        {
            'assetbundleName': 'RG_8124_C4',
            'glassesIConName': '1475015096633569147',
            'glassesName': 'Romeo Gigli RG8124/C4',
            'goodId': '19',
            'price': '880.0'
        },
        {
            'assetbundleName': 'RG_8124_C1',
            'glassesIConName': '1475015046036047605',
            'glassesName': 'Romeo Gigli RG8124/C1',
            'goodId': '20',
            'price': '880.0'
        },
        {
            'assetbundleName': 'RG_8038_C2',
            'glassesIConName': '1475013291196568699',
            'glassesName': 'Romeo Gigli RG8038/C2',
            'goodId': '21',
            'price': '580.0'
        },
        {
            'assetbundleName': 'RG_8038_C1',
            'glassesIConName': '1475013233117738543',
            'glassesName': 'Romeo Gigli RG8038/C1',
            'goodId': '22',
            'price': '580.0'
        },
        {
            'assetbundleName': 'RG_8037_C5',
            'glassesIConName': '1475013182993512813',
            'glassesName': 'Romeo Gigli RG8037/C5',
            'goodId': '23',
            'price': '580.0'
        },
        {
            'assetbundleName': 'RG_8037_C2',
            'glassesIConName': '1475013034692969695',
            'glassesName': 'Romeo Gigli RG8037/C2',
            'goodId': '24',
            'price': '580.0'
        }
    ]
}";
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
    /// <summary>
    /// Nothing is cleared here, so entries are added on top of whatever RunScript already holds.
    /// </summary>
    public void ShowMessage(string str)
    {
        // JsonMapper.ToObject builds a JsonData tree indexed by key for objects and by position
        // for arrays.
        JsonData jd = JsonMapper.ToObject(str);
        JsonData glassesInfo = jd["glassesInfo"];
        JsonData version = jd["version"];
      
        // A version such as 2 prints as "2" and parses back to 2; a non-integer version makes
        // int.Parse throw before any entry is read.
        RunScript.version = int.Parse(version.ToString());
        // Entries are handled in array order, so glassesName lists the assetbundleNames in JSON
        // order.
        for (int i = 0; i < glassesInfo.Count; i++)
        {
            string assetbundleName = glassesInfo[i]["assetbundleName"].ToString();
            RunScript.glassesName.Add(assetbundleName);
             // Dictionary.Add throws on a repeated assetbundleName, so the catalogue must be
             // cleared (DestroyIcon) before loading again.
             RunScript.glassesDic.Add(assetbundleName, new List<string>());

            // These Adds fix the layout other code indexes into: [0] glassesName, [1] price, [2]
            // glassesIConName, [3] goodId. For 'RG_9015_C1' the list becomes its glassesName,
            // "580.0", its icon name and "2", and BuildMyEWM later names the QR image from [0] and
            // encodes [3].
            RunScript.glassesDic[assetbundleName].Add(glassesInfo[i]["glassesName"].ToString());
            RunScript.glassesDic[assetbundleName].Add(glassesInfo[i]["price"].ToString());
            RunScript.glassesDic[assetbundleName].Add(glassesInfo[i]["glassesIConName"].ToString());
            // Price and goodId stay strings; nothing is converted to a number.
            RunScript.glassesDic[assetbundleName].Add(glassesInfo[i]["goodId"].ToString());
        }
         
     

        // Turns on the first three children of root once the data is loaded; GetChild throws if
        // root has fewer.
        root.GetChild(0).gameObject.SetActive(true);
        root.GetChild(1).gameObject.SetActive(true);
        root.GetChild(2).gameObject.SetActive(true);
        
    }

    /// <summary>
    /// Objects are destroyed first, while the RunScript lists still reference them, and the lists
    /// are emptied only afterwards; clearing first would leave those objects alive and unreachable.
    /// </summary>
    void DestroyIcon()
    {
        // RunScript.zhe is switched on at the start of teardown and is not switched off here.
        RunScript.zhe.SetActive(true);
        List<GameObject> list=new List<GameObject>();
 
        int iconCount = iconParent.transform.GetChildCount();
       
        if (iconCount > 0)
        {
            // Starting at 1 keeps iconParent's first child through every teardown; with one child
            // or none, nothing is destroyed.
            for (int i = 1; i < iconCount; i++)
            {
                list.Add(iconParent.transform.GetChild(i).gameObject);
            }
        }
        
        foreach (GameObject go in list)
        {
            Destroy(go);
        }
        // glassesList holds Transforms, so each one's GameObject is destroyed rather than the
        // component.
        foreach (Transform item in RunScript.glassesList)
        {
            Destroy(item.gameObject);
        }
        
        foreach (GameObject go in RunScript.infoGlassList)
        {
            Destroy(go);
        }

        List<GameObject> ewmlist = new List<GameObject>();
        int ewmCount = ewmParent.transform.GetChildCount();
      
        if (ewmCount > 0)
        {
            // Unlike the icon loop, this starts at 0, so every child of ewmParent goes.
            for (int i = 0; i < ewmCount; i++)
            {
       
                ewmlist.Add(ewmParent.transform.GetChild(i).gameObject);
            }
        }
        foreach (GameObject go in ewmlist)
        {
            Destroy(go);
        }
        list.Clear();
        ewmlist.Clear();
        // Emptying glassesDic, glassesName and toMarketEWM lets the next ShowMessage and
        // BuildMyEWM add the same keys again without Add throwing.
        RunScript.glassesDic.Clear();
        RunScript.glassesName.Clear();
        RunScript.toMarketEWM.Clear();
        RunScript.glassesList.Clear();
        RunScript.glassesIconList.Clear();        
        TakeAround.toInfoModel.Clear();       
        RunScript.infoGlassList.Clear();
        // Unity unloads assets no longer referenced; this returns an AsyncOperation that is not
        // awaited.
        Resources.UnloadUnusedAssets();

        // Both flags go back to false, the value CreatEWMtoMarket.Start also gives ewmisBuild.
        RunScript.isBuild = false;
        CreatEWMtoMarket.ewmisBuild = false; 

        // BundleGlass.judgeInfoList is not cleared with the rest; its entries survive the teardown
        // and are logged one by one.
        for (int i = 0; i < BundleGlass.judgeInfoList.Count; i++)
        {
            Debug.Log("试戴过得眼镜名字>>>>>>>>" + BundleGlass.judgeInfoList[i]);
        }
       
    }

     /// <summary>
     /// Acts only on the exact string "clear"; any other value, null included, does nothing.
     /// </summary>
     void ClearItem(string str) {
         if (str == "clear") {

             Debug.Log("关闭分屏界面##############################");
             // Order: leave split-screen mode, destroy and clear the loaded catalogue, then hide
             // the windows.
             CloseSlipWin();     
             this.DestroyIcon();
             this.CloseInfoOrGalle();
             
         }
     }
    //关闭资料页或者相册
     void CloseInfoOrGalle() {
         // Only a window that is currently active is switched off.
         if (infoWin.active)
         {
             infoWin.SetActive(false);
         }
         if (xiangceWin.active)
         {
             xiangceWin.SetActive(false);
         }
     }

     void CloseSlipWin()
     {
         // ToNine runs on OneToNine._instance only while OneToNine.isSlipScreen is true.
         if (OneToNine.isSlipScreen)
         {
             OneToNine._instance.ToNine();
             Debug.Log("关闭分屏界面！！！！！！");
         }
     }
}
