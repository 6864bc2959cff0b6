/*
 * Blocks the screen during a network wait. InitInfo sets a grace time while the overlay stays
 * nearly clear and taps show a busy notice. Update counts the time down and shows the spinner
 * image when it runs out. Four seconds later it shows a disconnect message and lets the button
 * close the overlay.
 */
using UnityEngine;
using UnityEngine.UI;

public class Loading : MonoBehaviour
{
    private float time = 0;
    public Button btn_Close;
    public Image img;
    private bool IsClick = true;

    public void InitInfo(int _nTime)
    {
        time = _nTime;
        if (_nTime > 0)
        {
            img.gameObject.SetActive(false);
            btn_Close.GetComponent<Image>().color = new Color(0, 0, 0, 0.01f);
            btn_Close.onClick.AddListener(OnClickImg);
        }
        else
        {
            img.gameObject.SetActive(true);
            btn_Close.GetComponent<Image>().color = new Color(0, 0, 0, 0.5f);
            btn_Close.onClick.RemoveListener(OnClickImg);
        }

    }

    void OnClickImg()
    {
        Singleton<UIManager>.Instance.ShowMessage("网络繁忙，请稍候");
    }

    void Update()
    {
        if (IsClick)
        {
            time -= Time.deltaTime;
            if (time <= 0)
            {
                img.gameObject.SetActive(true);
                btn_Close.GetComponent<Image>().color = new Color(0, 0, 0, 0.5f);
            }
            // For example, InitInfo(3) shows the spinner at 3 s and the disconnect notice at 7 s.
            // Setting IsClick to false stops the countdown and keeps the close listener from being
            // added again.
            if (time <= -4)
            {
                Singleton<UIManager>.Instance.ShowMessage("网络断开链接，请检查网络后重试!");
                btn_Close.onClick.AddListener(OnClickClose);
                IsClick = false;
            }
        }
    }

    public void OnClickClose()
    {
        btn_Close.onClick.RemoveListener(OnClickClose);
        btn_Close.onClick.RemoveListener(OnClickImg);
        Destroy(this.gameObject);
    }

}
