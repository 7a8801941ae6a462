/*
 * Writes whatever string ShowNext receives into the assigned UI Text, replacing its content.
 */
using UnityEngine;
using System.IO;//引入文件流
using LitJson;
using UnityEngine.UI;
using System.Security.Cryptography;

public class ModelJson : MonoBehaviour
{
    public UnityEngine.UI.Text text;
    public void ShowNext(string str)
    {
        text.text = str; 
    } 
    
}
