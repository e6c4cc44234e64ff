using System.Collections.Generic;
using Bridalin.Model;
using UnityEngine;

/// <summary>
/// Sits on Main's object: device facts and statistics events, sent through the model.
/// </summary>
public class BridalinNetwork : MonoBehaviour
{
    public Dictionary<string, string> getDeviceInfo()
    {
        return new Dictionary<string, string>()
        {
            { "os", SystemInfo.operatingSystem },
            { "model", SystemInfo.deviceModel }
        };
    }

    public void SendStat(DZEventType type, string data)
    {
        Model.Instance.SendStat(new Dictionary<string, string>()
        {
            { "type", type.ToString() },
            { "data", data }
        });
    }
}
