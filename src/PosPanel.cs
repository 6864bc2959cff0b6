/*
 * Target-coordinate form on the world map. If GsGameData holds a target, the form opens in clear
 * mode with the target in the fields; otherwise its single button shows a route. Showing a route
 * validates the typed coordinates and hands them to GsWorldMap.BuildPath, while clearing empties
 * the stored target and the map's point markers. The paid move asks for confirmation, validates
 * the same way plus an open-area check, and plays a cloud effect. Two seconds later it sends a
 * "moveto" request and tells GsWorldMap to finish the move.
 */
using Assets.Scripts.Game.Framework;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 目标坐标界面
/// </summary>
public class PosPanel : GsUIForm
{
    public InputField X;
    public InputField Y;
    public Text btn_text;
    public Button btn_close;

    private Stack<Vector3> pathStack;               //栈
    private Vector3[] path;

    Transform PointParent;
    Transform btn_point;
    Transform UICanvas;

    /// <summary>
    /// True means the button clears the route; false means it shows one.
    /// </summary>
    private bool IsEmpty;                   //第一次点击空 第二次点击显示
    /// <summary>
    /// Coordinates checked in OnClickMovetoPos, kept for OnClickPos to use after the delay.
    /// </summary>
    private int moveX;                      //确认移动的坐标
    private int moveY;
    Transform effect_cloud;

    private void Awake()
    {
        EventTriggerListener.Get(btn_close.gameObject).onClick = OnClose;
        UICanvas = GameObject.Find("UICanvas").transform;
        // These world-map objects are found by path under UICanvas and are expected to exist when
        // the form wakes.
        PointParent = UICanvas.Find("WorldMap/Map/pointItemList");
        btn_point = UICanvas.Find("WorldMap/Map/btn_point");
        pathStack = new Stack<Vector3>();
        effect_cloud = UICanvas.Find("effect_cloud");
    }

    void Start()
    {
        Init();
    }

    void Init()             //初始化
    {
        // A target exists only when both coordinates are zero or above; a negative value in either
        // means there is none.
        if (Singleton<GsGameData>.Instance.WantToGoPoint.x >= 0 && Singleton<GsGameData>.Instance.WantToGoPoint.y >= 0)       //有目标位置
        {
            IsEmpty = true;          //第一次点击空
            btn_text.text = "清空路线";

            X.text = Singleton<GsGameData>.Instance.WantToGoPoint.x.ToString();
            Y.text = Singleton<GsGameData>.Instance.WantToGoPoint.y.ToString();
        }
        else               //无目标位置
        {
            IsEmpty = false;         //第一次点击显示
            btn_text.text = "显示路线";
        }
    }

    public void OnClick()
    {
        // The mode changes back to showing only in EmptyPath; BuildPath closes the form instead.
        if (IsEmpty)            //清空
        {
            EmptyPath();
        }
        else                //显示
        {
            BuildPath();
        }
    }

    //直接航线
    private void BuildPath()
    {
        if (X.text == null || X.text == string.Empty || Y.text == null || Y.text == string.Empty)
        {
            Singleton<UIManager>.Instance.ShowMessage("坐标不能为空！", 0f, 0f);
            return;
        }
        int tempX, tempY;
        // Non-numeric text, or a number outside int range, gets the same message as an
        // out-of-range coordinate.
        if (!int.TryParse(X.text, out tempX) || !int.TryParse(Y.text, out tempY))
        {
            Singleton<UIManager>.Instance.ShowMessage("该坐标不存在！", 0f, 0f);
            return;
        }

        if (tempX == Singleton<GsGameData>.Instance.player.posx && tempY == Singleton<GsGameData>.Instance.player.posy)
        {
            Singleton<UIManager>.Instance.ShowMessage("该坐标就在当前位置！", 0f, 0f);
            return;
        }

        // Both coordinates must lie between 0 and 100 inclusive.
        if (tempX < 0 || tempX > 100 || tempY < 0 || tempY > 100)
        {
            Singleton<UIManager>.Instance.ShowMessage("该坐标不存在！", 0f, 0f);
            return;
        }

        Singleton<GsWorldMap>.Instance.BuildPath(tempX, tempY);                                 //显示路线换关闭界面
        Singleton<UIManager>.Instance.CloseForm(name);
    }


    private void EmptyPath()                    //清空航线
    {
        // Clears the stored target in GsGameData first, then the point markers under the map.
        Singleton<GsGameData>.Instance.ClearPoint();
        Singleton<ToolCode>.Instance.GridClear(PointParent);

        btn_point.gameObject.SetActive(false);

        X.text = string.Empty;
        Y.text = string.Empty;

        IsEmpty = false;
        btn_text.text = "显示路线";
    }

   /// <summary>
   /// 直接移动到
   /// </summary>
    public void OnClickMovetoPos()
    {
        // Order inside the confirm: at least 2 diamonds, non-empty fields, whole numbers, not the
        // current position, in range, then open.
        Singleton<UIManager>.Instance.ShowMessageBox("确定花费2钻石并移动到坐标对应的海域吗？", 0, (b) =>
        {
            // Diamonds are checked only after the player confirms, and the cost is not deducted
            // here.
            if (Singleton<GsGameData>.Instance.player.diamond<2)
            {
                Singleton<UIManager>.Instance.ShowMessage("钻石不足", 0f, 0f);
                return;
            }

            if (X.text == null || X.text == string.Empty || Y.text == null || Y.text == string.Empty)
            {
                Singleton<UIManager>.Instance.ShowMessage("坐标不能为空！", 0f, 0f);
                return;
            }
            int tempX, tempY;
            if (!int.TryParse(X.text, out tempX) || !int.TryParse(Y.text, out tempY))
            {
                Singleton<UIManager>.Instance.ShowMessage("该坐标不存在！", 0f, 0f);
                return;
            }

            if (tempX == Singleton<GsGameData>.Instance.player.posx && tempY == Singleton<GsGameData>.Instance.player.posy)
            {
                Singleton<UIManager>.Instance.ShowMessage("该坐标就在当前位置！", 0f, 0f);
                return;
            }

            if (tempX < 0 || tempX > 100 || tempY < 0 || tempY > 100)
            {
                Singleton<UIManager>.Instance.ShowMessage("该坐标不存在！", 0f, 0f);
                return;
            }

            // openMapList holds keys written as "x,y", so the coordinates 12 and 34 are looked up
            // as "12,34".
            if(!Singleton<GsGameData>.Instance.openMapList.Contains(tempX+","+tempY))
            {
                Singleton<UIManager>.Instance.ShowMessage("该坐标还未开放！", 0f, 0f);
                return;
            }

            moveX = tempX;
            moveY = tempY;
            // The cloud effect plays during the two-second delay before OnClickPos sends the move.
            effect_cloud.gameObject.SetActive(true);
            Invoke("OnClickPos", 2f);

        }, null);
    }

    void OnClickPos()
    {
        // The coordinates checked at the confirm are sent, whatever the fields hold when the delay
        // ends.
        Hashtable table = new Hashtable();
        table.Clear();
        table.Add("posx", moveX.ToString());
        table.Add("posy", moveY.ToString());
        table.Add("goto","1");
        // The form closes right after the request, and GsWorldMap is given the new position
        // without waiting for a reply.
        Singleton<GsGameNet>.Instance.GetGameData("moveto", table);
        Singleton<UIManager>.Instance.CloseForm(name);

        Singleton<GsWorldMap>.Instance.GetPosx = moveX;
        Singleton<GsWorldMap>.Instance.GetPosy = moveY;

        Singleton<GsWorldMap>.Instance.CompleteMovePos();
    }

   
}
