/*
 * Turns Unity EventSystem pointer and selection callbacks into plain delegate fields that other
 * scripts assign, each invoked with this component's GameObject.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class EventTriggerListener : MonoBehaviour, IEventSystemHandler,IPointerClickHandler, IPointerDownHandler, IPointerEnterHandler, IPointerExitHandler, IPointerUpHandler, ISelectHandler, IUpdateSelectedHandler {
	
	public delegate void VoidDelegate(GameObject go);
	public VoidDelegate onClick; // 单击
    public VoidDelegate onDown; // 按下
    public VoidDelegate onEnter; // 进入
    public VoidDelegate onExit; // 离开
    public VoidDelegate onUp; // 抬起来
    public VoidDelegate onSelect; // 选中
    public VoidDelegate onUpdateSelect; // 更新选择
	
	/// <summary>
	/// Returns the listener already on go or adds one, so repeated calls share one component and
	/// its delegates; assigning a field with = replaces any earlier handler.
	/// </summary>
	static public EventTriggerListener Get(GameObject go) {
		
		EventTriggerListener listener = go.GetComponent<EventTriggerListener>();
		if (listener == null) listener = go.AddComponent<EventTriggerListener>();
		return listener;
	}

	
	/// <summary>
	/// Each handler ignores the event data and does nothing while its delegate is null.
	/// </summary>
	public void OnPointerClick(PointerEventData eventData)
	{
		if (onClick != null) onClick(gameObject);
	}
	public void OnPointerDown(PointerEventData eventData)
	{
		if (onDown != null) onDown(gameObject);
	}
	public void OnPointerEnter(PointerEventData eventData)
	{
		if (onEnter != null) onEnter(gameObject);
	}
	public void OnPointerExit(PointerEventData eventData)
	{
		if (onExit != null) onExit(gameObject);
	}
	public void OnPointerUp(PointerEventData eventData)
	{
		if (onUp != null) onUp(gameObject);
	}
	public void OnSelect(BaseEventData eventData)
	{
		if (onSelect != null) onSelect(gameObject);
	}
	public void OnUpdateSelected(BaseEventData eventData)
	{
		if (onUpdateSelect != null) onUpdateSelect(gameObject);
	}
}
