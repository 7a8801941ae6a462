/*
 * Stores the chosen window index in a static field that ExchangeModel reads.
 */
using UnityEngine;
using UnityEngine.UI;

public class WinIndex : MonoBehaviour {

    public static int nineWinIndex;

    public void GetWinIndex(int layerplus)
    {
        nineWinIndex = layerplus;
    }
}
