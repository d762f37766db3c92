/*
 * Forwards NGUI-style click, press, drag and drag-end events to window handlers named by string.
 * Every event must first pass the same gate: its handler name is set, target exists, and target is
 * neither animating nor still loading. Once it passes, the handler goes to receiver if one is
 * assigned and to target otherwise, followed by any registered callbacks for click, press or drag.
 * normal_receiver gets the click and press handlers outside that gate. One Event instance is
 * reused and changed for every dispatch, so a kept reference sees later values.
 */
using UnityEngine;
using System.Collections.Generic;
public class GTUIEventDispatcher : MonoBehaviour {
	public string onClick;
	public string onPress;
    public string onDrag;
    public string onDragEnd;
    /// <summary>
    /// Sent to target ahead of onClick when no receiver is set, giving the window a generic notice
    /// of each button click.
    /// </summary>
    private string onClickToBaseWindow = "onGTWindowButtonClick";
    public delegate void EventCallback(Event eveData);
    public class Event
    {
        public GameObject   sender;
        public GTUIEventDispatcher self;
        public bool         press_is_down;
        public Vector2      drag_delta;
    }
    /// <summary>
    /// Shared payload for every dispatch. Start sets sender to this GameObject only if setSender or
    /// clone has not set it first.
    /// </summary>
    private Event m_event = new Event();    
    public GTWindowBase target;
    public GameObject receiver;
    public GameObject normal_receiver;

    private List<EventCallback> m_ClickEventListener = new List<EventCallback>();
    private List<EventCallback> m_DragEventListener = new List<EventCallback>();
    private List<EventCallback> m_PressEventListener = new List<EventCallback>();

    /// <summary>
    /// Removes only the callbacks; handler names, target and receivers stay as they are.
    /// </summary>
    public void ClearListener()
    {
        m_ClickEventListener.Clear();
        m_DragEventListener.Clear();
        m_PressEventListener.Clear();
    }

	void Start () {
		if(m_event.sender == null)
			m_event.sender = gameObject;
        m_event.self = this;
    }

    /// <summary>
    /// Copies the handler names, target, receiver, sender and listener lists. The lists are copied
    /// into new instances holding the same delegates, so later registration on either object stays
    /// separate. normal_receiver is not copied, and self points at this copy.
    /// </summary>
    public void clone(GTUIEventDispatcher source) {
        onClick = source.onClick;
        onPress = source.onPress;
        onDrag = source.onDrag;
        onDragEnd = source.onDragEnd;
        target = source.target;
        m_event = new Event();
        m_event.sender = source.m_event.sender;
        receiver = source.receiver;
        m_ClickEventListener = new List<EventCallback>(source.m_ClickEventListener);
        m_DragEventListener = new List<EventCallback>(source.m_DragEventListener);
        m_PressEventListener = new List<EventCallback>(source.m_PressEventListener);
        m_event.self = this;
    }

    public void setSender(GameObject sender) {
        m_event.sender = sender;
    }

    /// <summary>
    /// Registers for clicks. A delegate that is already present is ignored, so each callback runs
    /// once per click.
    /// </summary>
    public void RegisterEvent(EventCallback callback)
    {
        if (!m_ClickEventListener.Contains(callback))
        {
            m_ClickEventListener.Add(callback);
        }
    }

    public void UnregisterEvent(EventCallback callback)
    {
        if (m_ClickEventListener.Contains(callback))
        {
            m_ClickEventListener.Remove(callback);
        }
    }

    public void RegisterDragEvent(EventCallback callback)
    {
        if (!m_DragEventListener.Contains(callback))
        {
            m_DragEventListener.Add(callback);
        }
    }

    public void UnregisterDragEvent(EventCallback callback)
    {
        if (m_DragEventListener.Contains(callback))
        {
            m_DragEventListener.Remove(callback);
        }
    }
    public void OnClick(){
		if(m_event.sender == null)
			return;
        // Handlers run only when the window is idle and loaded, and GTWindowBase's own defaults
        // never meet this.
        if (!string.IsNullOrEmpty(onClick) && target != null && !target.IsAnimating() && target.IsLoadComplete()) {
            if (receiver != null)
            {
                receiver.SendMessage(onClick, m_event, SendMessageOptions.RequireReceiver);
            }
            else
            {
                // Both messages use RequireReceiver, so Unity logs an error if the window lacks
                // either method.
                target.SendMessage(onClickToBaseWindow, m_event, SendMessageOptions.RequireReceiver);
                target.SendMessage(onClick, m_event, SendMessageOptions.RequireReceiver);
            }
            if (m_ClickEventListener.Count > 0)
            {
                // Iterates over a copy, so callbacks can register or unregister during dispatch
                // without disturbing the loop.
                List<EventCallback> listeners = new List<EventCallback>(m_ClickEventListener);
                for (int i = 0; i != listeners.Count; i++)
                {
                    listeners[i](m_event);
                }
            }
            
		}
        // Runs even when the gate above fails, as long as a sender exists.
        if (normal_receiver != null && !string.IsNullOrEmpty(onClick))
        {
            normal_receiver.SendMessage(onClick, m_event, SendMessageOptions.RequireReceiver);
        }
    }

    public void RegisterPressEvent(EventCallback callback)
    {
        if (!m_PressEventListener.Contains(callback))
        {
            m_PressEventListener.Add(callback);
        }
    }

    public void UnregisterPressEvent(EventCallback callback)
    {
        if (m_PressEventListener.Contains(callback))
        {
            m_PressEventListener.Remove(callback);
        }
    }

    public void OnPress(bool isDown) {
        // Stored before the sender check, so the flag is updated even when nothing is dispatched.
        m_event.press_is_down = isDown;
        if (m_event.sender == null)
            return;
        if (!string.IsNullOrEmpty(onPress) && target != null && !target.IsAnimating() && target.IsLoadComplete()) {
            if (receiver != null)
            {
                receiver.SendMessage(onPress, m_event, SendMessageOptions.RequireReceiver);
            }
            else
            {
                target.SendMessage(onPress, m_event, SendMessageOptions.RequireReceiver);
            }
            if (m_PressEventListener.Count > 0)
            {
                List<EventCallback> listeners = new List<EventCallback>(m_PressEventListener);
                for (int i = 0; i != listeners.Count; i++)
                {
                    listeners[i](m_event);
                }
            }
            
        }
        if (normal_receiver != null && !string.IsNullOrEmpty(onPress))
        {
            normal_receiver.SendMessage(onPress, m_event, SendMessageOptions.RequireReceiver);
        }
    }
    /// <summary>
    /// Unlike click and press, drag has no normal_receiver path, and drag_delta is stored only when
    /// the gate passes.
    /// </summary>
    void OnDrag(Vector2 delta){
        if (m_event.sender == null)
            return;
        if (!string.IsNullOrEmpty(onDrag) && target != null && !target.IsAnimating() && target.IsLoadComplete()) {
            m_event.drag_delta = delta;
            if (receiver != null)
            {
                receiver.SendMessage(onDrag,m_event, SendMessageOptions.RequireReceiver);
            }
            else
            {
                target.SendMessage(onDrag, m_event, SendMessageOptions.RequireReceiver);
            }
            
            if (m_DragEventListener.Count > 0)
            {
                List<EventCallback> listeners = new List<EventCallback>(m_DragEventListener);
                for (int i = 0; i != listeners.Count; i++)
                {
                    listeners[i](m_event);
                }
            }
        }
    }
    /// <summary>
    /// Has no callback list: only the named handler is sent.
    /// </summary>
    void OnDragEnd(){
		if(m_event.sender == null)
			return;
        if (!string.IsNullOrEmpty(onDragEnd) && target != null && !target.IsAnimating() && target.IsLoadComplete()) {
            if (receiver != null)
            {
                receiver.SendMessage(onDragEnd, m_event, SendMessageOptions.RequireReceiver);
            }
            else
            {
                target.SendMessage(onDragEnd, m_event, SendMessageOptions.RequireReceiver);
            }
			
		}
    }

    public void SetTarget(GTWindowBase target)
    {
        this.target = target;
    }

    public static void SetAllEventTargetToWindow(GTWindowBase win)
    {
        // Includes inactive children and leaves alone any dispatcher whose target is already set.
        GTUIEventDispatcher[] children = win.GetComponentsInChildren<GTUIEventDispatcher>(true);
        foreach (GTUIEventDispatcher evt in children)
        {
            if (evt.target == null)
            {
                evt.SetTarget(win);
            }
        }
    }

    /// <summary>
    /// Works like the overload above but searches under obj, so dispatchers outside win's hierarchy
    /// can be bound to it.
    /// </summary>
    public static void SetAllEventTargetToWindow(GTWindowBase win, GameObject obj)
    {
        GTUIEventDispatcher[] children = obj.GetComponentsInChildren<GTUIEventDispatcher>(true);
        foreach (GTUIEventDispatcher evt in children)
        {
            if (evt.target == null)
            {
                evt.SetTarget(win);
            }
        }
    }
}
