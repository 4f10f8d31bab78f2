/*
 * Holds one order's coin object, order id and food ids; checkCus resets to false on every enable.
 */
using UnityEngine;

public class ListOrder : MonoBehaviour
{
    public static ListOrder instance = null;

    public GameObject Coins;
    public int OrderID;
    public int[] idFood;
    public bool checkCus;

    void Awake()
    {
        instance = this;
    }
    void OnEnable()
    {
        checkCus = false;
    }
}
