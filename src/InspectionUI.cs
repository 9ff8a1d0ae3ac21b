/*
 * Fills an inspection panel's icon, name, description and stats text from one entry of a
 * serialized list chosen by index.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class InspectionUI : MonoBehaviour
{
    [SerializeField]
    private Image iconImage;
    [SerializeField]
    private TextMeshProUGUI nameText;
    [SerializeField]
    private TextMeshProUGUI descText;
    [SerializeField]
    private TextMeshProUGUI statText;
    [SerializeField]
    private List<InspectInfo> information = new List<InspectInfo>();

    /// <summary>
    /// index must be a valid position in the information list; all four fields are read from that
    /// same entry.
    /// </summary>
    public void Initialize(int index)
    {
        iconImage.sprite = information[index].icon;
        nameText.text = information[index].name;
        descText.text = information[index].description;
        statText.text = information[index].stats;
    }

    /// <summary>
    /// Serializable so the entries can be edited in the Inspector as plain data.
    /// </summary>
    [System.Serializable]
    public struct InspectInfo
    {
        public Sprite icon;
        public string name;
        public string description;
        public string stats;
    }
}
