/*
 * Parses a JSON catalogue of frames, passed to ShowMessage as a string, into RunScript's shared
 * collections, then loads scene index 1. The version number becomes RunScript.version, which
 * BundleGlass passes to LoadFromCacheOrDownload as the bundle cache version. Each entry's
 * assetbundleName is appended to RunScript.glassesName and keys a list in RunScript.glassesDic
 * holding, in order, display name, price, icon name and goods id. Start fills two sample strings
 * in the same shape as the expected input.
 */
using LitJson;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


public class ReceiveJson : MonoBehaviour
{
    /// <summary>
    /// Sample catalogue in the format ShowMessage expects: a top-level version integer and a
    /// glassesInfo array of objects with assetbundleName, glassesIConName, glassesName, goodId and
    /// price, all written as strings.
    /// </summary>
    string textString ;

    /// <summary>
    /// Second sample in the same format; it shares no assetbundleName with textString, so passing
    /// both through ShowMessage adds no duplicate key.
    /// </summary>
    string textstr2;

    void Start()
    {
        // Keys and values are single-quoted, which LitJson's reader accepts by default, and the
        // escaped line breaks are only layout.
        textString = "{\r\n    \'version\':2,\r\n    \'glassesInfo\': [\r\n        {\r\n            \'assetbundleName\': \'RG_9015_C2\',\r\n            \'glassesIConName\': \'1475018061530861591\',\r\n            \'glassesName\': \'Romeo Gigli RG9015/C2\',\r\n            \'goodId\': \'431\',\r\n            \'price\': \'580.0\'\r\n        },\r\n        {\r\n            \'assetbundleName\': \'RG_9015_C1\',\r\n            \'glassesIConName\': \'1475016277259913339\',\r\n            \'glassesName\': \'Romeo Gigli RG9015/C1\',\r\n            \'goodId\': \'430\',\r\n            \'price\': \'580.0\'\r\n        },\r\n        {\r\n            \'assetbundleName\': \'RG_9014_C3\',\r\n            \'glassesIConName\': \'1475016124434450934\',\r\n            \'glassesName\': \'Romeo Gigli RG9014/C3\',\r\n            \'goodId\': \'429\',\r\n            \'price\': \'580.0\'\r\n        },\r\n        {\r\n            \'assetbundleName\': \'RG_9014_C2\',\r\n            \'glassesIConName\': \'1475039243881304677\',\r\n            \'glassesName\': \'Romeo Gigli RG9014/C2\',\r\n            \'goodId\': \'428\',\r\n            \'price\': \'580.0\'\r\n        },\r\n        {\r\n            \'assetbundleName\': \'RG_9013_C3\',\r\n            \'glassesIConName\': \'1475015898469822462\',\r\n            \'glassesName\': \'Romeo Gigli RG9013/C3\',\r\n            \'goodId\': \'426\',\r\n            \'price\': \'580.0\'\r\n        },\r\n        {\r\n            \'assetbundleName\': \'RG_9013_C2\',\r\n            \'glassesIConName\': \'1475015824918366829\',\r\n            \'glassesName\': \'Romeo Gigli RG9013/C2\',\r\n            \'goodId\': \'425\',\r\n            \'price\': \'580.0\'\r\n        },\r\n        {\r\n            \'assetbundleName\': \'RG_9013_C1\',\r\n            \'glassesIConName\': \'1475015725420565257\',\r\n            \'glassesName\': \'Romeo Gigli RG9013/C1\',\r\n            \'goodId\': \'424\',\r\n            \'price\': \'580.0\'\r\n        }\r\n    ]\r\n}";

        textstr2 = "{\r\n    \'version\':2,\r\n    \'glassesInfo\': [\r\n        {\r\n            \'assetbundleName\': \'RG_9012_C3\',\r\n            \'glassesIConName\': \'1475015666626419036\',\r\n            \'glassesName\': \'Romeo Gigli RG9012/C3\',\r\n            \'goodId\': \'423\',\r\n            \'price\': \'580.0\'\r\n        },\r\n        \r\n        {\r\n            \'assetbundleName\': \'RG_9012_C1\',\r\n            \'glassesIConName\': \'1475015535012055414\',\r\n            \'glassesName\': \'Romeo Gigli RG9012/C1\',\r\n            \'goodId\': \'421\',\r\n            \'price\': \'580.0\'\r\n        },\r\n        {\r\n            \'assetbundleName\': \'RG_9011_C3\',\r\n            \'glassesIConName\': \'1475015442131867442\',\r\n            \'glassesName\': \'Romeo Gigli RG9011/C3\',\r\n            \'goodId\': \'420\',\r\n            \'price\': \'580.0\'\r\n        },\r\n        {\r\n            \'assetbundleName\': \'RG_9011_C2\',\r\n            \'glassesIConName\': \'1475015382069394585\',\r\n            \'glassesName\': \'Romeo Gigli RG9011/C2\',\r\n            \'goodId\': \'419\',\r\n            \'price\': \'580.0\'\r\n        },\r\n        {\r\n            \'assetbundleName\': \'RG_9011_C1\',\r\n            \'glassesIConName\': \'1475015297346443192\',\r\n            \'glassesName\': \'Romeo Gigli RG9011/C1\',\r\n            \'goodId\': \'418\',\r\n            \'price\': \'580.0\'\r\n        },\r\n        {\r\n            \'assetbundleName\': \'RG_9010_C3\',\r\n            \'glassesIConName\': \'1475015221820363030\',\r\n            \'glassesName\': \'Romeo Gigli RG9010/C3\',\r\n            \'goodId\': \'417\',\r\n            \'price\': \'580.0\'\r\n        },\r\n        {\r\n            \'assetbundleName\': \'RG_9010_C1\',\r\n            \'glassesIConName\': \'1475015142201402800\',\r\n            \'glassesName\': \'Romeo Gigli RG9010/C1\',\r\n            \'goodId\': \'415\',\r\n            \'price\': \'580.0\'\r\n        },\r\n        {\r\n            \'assetbundleName\': \'RG_8120_C4\',\r\n            \'glassesIConName\': \'1475014860735453706\',\r\n            \'glassesName\': \'Romeo Gigli RG8120/C4\',\r\n            \'goodId\': \'414\',\r\n            \'price\': \'880.0\'\r\n        },\r\n        {\r\n            \'assetbundleName\': \'RG_8120_C2\',\r\n            \'glassesIConName\': \'1475013723204623408\',\r\n            \'glassesName\': \'Romeo Gigli RG8120/C2\',\r\n            \'goodId\': \'413\',\r\n            \'price\': \'880.0\'\r\n        },\r\n        {\r\n            \'assetbundleName\': \'RG_8121_C4\',\r\n            \'glassesIConName\': \'1475014997145030043\',\r\n            \'glassesName\': \'Romeo Gigli RG8121/C4\',\r\n            \'goodId\': \'412\',\r\n            \'price\': \'880.0\'\r\n        },\r\n        {\r\n            \'assetbundleName\': \'RG_8121_C1\',\r\n            \'glassesIConName\': \'1475014920931510168\',\r\n            \'glassesName\': \'Romeo Gigli RG8121/C1\',\r\n            \'goodId\': \'411\',\r\n            \'price\': \'880.0\'\r\n        },\r\n        {\r\n            \'assetbundleName\': \'RG_8124_C4\',\r\n            \'glassesIConName\': \'1475015096633569147\',\r\n            \'glassesName\': \'Romeo Gigli RG8124/C4\',\r\n            \'goodId\': \'410\',\r\n            \'price\': \'880.0\'\r\n        },\r\n        {\r\n            \'assetbundleName\': \'RG_8124_C1\',\r\n            \'glassesIConName\': \'1475015046036047605\',\r\n            \'glassesName\': \'Romeo Gigli RG8124/C1\',\r\n            \'goodId\': \'409\',\r\n            \'price\': \'880.0\'\r\n        },\r\n        {\r\n            \'assetbundleName\': \'RG_8038_C2\',\r\n            \'glassesIConName\': \'1475013291196568699\',\r\n            \'glassesName\': \'Romeo Gigli RG8038/C2\',\r\n            \'goodId\': \'407\',\r\n            \'price\': \'580.0\'\r\n        },\r\n        {\r\n            \'assetbundleName\': \'RG_8038_C1\',\r\n            \'glassesIConName\': \'1475013233117738543\',\r\n            \'glassesName\': \'Romeo Gigli RG8038/C1\',\r\n            \'goodId\': \'406\',\r\n            \'price\': \'580.0\'\r\n        },\r\n        {\r\n            \'assetbundleName\': \'RG_8037_C5\',\r\n            \'glassesIConName\': \'1475013182993512813\',\r\n            \'glassesName\': \'Romeo Gigli RG8037/C5\',\r\n            \'goodId\': \'405\',\r\n            \'price\': \'580.0\'\r\n        },\r\n        {\r\n            \'assetbundleName\': \'RG_8037_C2\',\r\n            \'glassesIConName\': \'1475013034692969695\',\r\n            \'glassesName\': \'Romeo Gigli RG8037/C2\',\r\n            \'goodId\': \'403\',\r\n            \'price\': \'580.0\'\r\n        }\r\n    ]\r\n}";
    }

    void Update()
    {

    }

    /// <summary>
    /// The whole catalogue arrives as one JSON text. A missing glassesInfo or version key makes the
    /// indexer throw, and a version that is not integer text makes int.Parse throw a
    /// FormatException.
    /// </summary>
    public void ShowMessage(string str)
    {
        JsonData jd = JsonMapper.ToObject(str);
        JsonData glassesInfo = jd["glassesInfo"];

        JsonData versionJd = jd["version"];
        // For example, version 2 in either sample becomes the text "2", which int.Parse turns back
        // into RunScript.version 2.
        RunScript.version = int.Parse(versionJd.ToString());

        // Entries are handled in array order, so glassesName keeps the catalogue order; the first
        // entry of textString, for example, becomes glassesName[0].
        for (int i = 0; i < glassesInfo.Count; i++)
        {
            string glassName = glassesInfo[i]["assetbundleName"].ToString();
            RunScript.glassesName.Add(glassName);
            // Dictionary.Add throws on a repeated assetbundleName after that name is already in
            // glassesName. A catalogue must therefore list each bundle once and must not be fed
            // twice into the same static collections.
            RunScript.glassesDic.Add(glassName, new List<string>());
            // The values sit at fixed positions: 0 is the name, 1 the price, 2 the icon name and 3
            // the goods id, so readers index by position. Every field is kept as text, price
            // included.
            RunScript.glassesDic[glassName].Add(glassesInfo[i]["glassesName"].ToString());
            RunScript.glassesDic[glassName].Add(glassesInfo[i]["price"].ToString());
            RunScript.glassesDic[glassName].Add(glassesInfo[i]["glassesIConName"].ToString());
            RunScript.glassesDic[glassName].Add(glassesInfo[i]["goodId"].ToString());
        }

        // The scene switch comes after the loop, so the collections are full before the next
        // scene's scripts read them.
        Application.LoadLevel(1);
    }
}
