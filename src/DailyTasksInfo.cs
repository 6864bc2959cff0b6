/*
 * Fills one daily task row from a JSON entry: the title, progress or a done label, and a
 * background shown on alternating rows.
 */
using LitJson;
using UnityEngine;
using UnityEngine.UI;

public class DailyTasksInfo : MonoBehaviour
{
    public Text task;
    public Text count;
    public GameObject goImage;

    public void Initinfo(int num, JsonData json)
    {
        // Rows 0, 2, 4 show goImage; odd rows hide it.
        if (num%2 == 0)
        {
            goImage.SetActive(true);
        }
        else
        {
            goImage.SetActive(false);
        }
        task.text = json["title"].ToString();

        if ((int) json["curnum"] >= (int) json["num"])
        {
            count.text = "完成";
        }
        else
        {
            count.text = json["curnum"] + "/" + json["num"];
        }
    }
}
