/*
 * Component exposing SaveToJSON and LoadFromJSON, both of which return at once without effect.
 */
using Newtonsoft.Json;
using UnityEngine;


public class JSONSerializer : MonoBehaviour
{
    string json;

    public void SaveToJSON()
    {

    }


    public void LoadFromJSON()
    {
    }

}
