/*
 * Fills one ranking row from a JSON entry with no, nickname and integral fields, choosing the rank
 * font, the background and a title for the score.
 */
using Assets.Scripts.Game.Framework;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// 排名列表item
/// </summary>
public class RankingEditioninfo : MonoBehaviour
{
    public Font num1;                   //一梯队
    public Font num2;                   //二梯队
    public Text teRanking;              //排名
    public Text teName;                 //名字
    public Text teIntegral;             //积分
    public GameObject text_rangk;               //没有排名情况下显示
    public GameObject goYellow;             //颜色土黄色
    public GameObject goRed;                        //颜色暗红色
    
    /// <summary>
    /// 初始化信息
    /// </summary>
    /// <param name="json"></param>
    public void InitInfo(JsonData json,int index)
    {
        // Rank 0 means unranked and shows only the label. Ranks 1 to 3 use num2, and 4 and above
        // use num1.
        if ((int)json["no"] == 0)        //没有排名
        {
            text_rangk.SetActive(true);
        }
        else
        {
            teRanking.gameObject.SetActive(true);
            teRanking.font = (((int)json["no"] <= 3) ? num2 : num1);              //判断是否前三名为第二梯队
            teRanking.text = ((int)json["no"]).ToString();
        }

        // Even rows get yellow unless they are the player's own, which get red. Odd rows get red
        // for the player and no background otherwise, so the rows alternate.
        if (index % 2 == 0)                            //背景颜色
        {
            // The player's own row is matched by nickname, so any row with the same nickname is
            // highlighted.
            if ((string)json["nickname"] == Singleton<GsGameData>.Instance.player.nickname)
            {
                goRed.SetActive(true);      //自己显示暗红色
            }
            else
            {
                goYellow.SetActive(true);
            }

        }
        else
        {
            if ((string)json["nickname"] == Singleton<GsGameData>.Instance.player.nickname)              //自己显示暗红色
            {
                goRed.SetActive(true);
            }
        }

        teName.text = (string)json["nickname"];


        // The title comes from the signed score, but the number shown is its absolute value, so
        // -350 shows the title for -350 followed by 350. MessageBoard treats the sign as the
        // faction.
        teIntegral.text = Config.Instance.getTitleByIntegralname((int)json["integral"]) + " " + Mathf.Abs((int)json["integral"]);
    }
}
