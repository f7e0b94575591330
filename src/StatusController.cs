/*
 * Creates one indicator per UnitStatus value below MAX, indexed by the enum value, and animates
 * each in or out by its remaining turns.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class StatusController : MonoBehaviour
{
    [SerializeField] private GameObject statusPrefab;

    GameObject[] status;

    // Use this for initialization
    void Start()
    {
        status = new GameObject[(int)UnitStatus.MAX];
        GameObject go;
        for (int i = 0; i < (int)UnitStatus.MAX; i++)
        {
            go = Instantiate(statusPrefab);
            go.transform.SetParent(transform, false);
            status[i] = go;
            GUIAnimSystem.Instance.MoveOut(go.transform, true);
            // The third child shows the status name; UpdateStatus writes the turns to the first
            // TextMeshProUGUI found in the hierarchy.
            go.transform.GetChild(2).GetComponent<TextMeshProUGUI>().text = ((UnitStatus)i).ToString();
        }
    }

    public void UpdateStatus(UnitStatus stat, int turns)
    {
        if (turns > 0)
        {
            // MoveIn runs only for an inactive indicator, so repeated updates only change the
            // count.
            if (!status[(int)stat].activeInHierarchy)
            {
                status[(int)stat].SetActive(true);
                GUIAnimSystem.Instance.MoveIn(status[(int)stat].transform, true);
            }
            status[(int)stat].GetComponentInChildren<TextMeshProUGUI>().text = turns.ToString();
        }
        else
        {  
            // Zero or negative turns move the indicator out.
            GUIAnimSystem.Instance.MoveOut(status[(int)stat].transform, true);
        }
    }

    public void HideAllStatus()
    {
        for (int i = 0; i < (int)UnitStatus.MAX; i++)
        {
            GUIAnimSystem.Instance.MoveOut(status[i].transform, true);
        }
    }
}
