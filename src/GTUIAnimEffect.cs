/*
 * Plays one AnimationClip on demand through a lazily added Animation component. It reports Ready,
 * Begin and Stop to m_Receiver by calling the method named in m_Del with an Event. A non-looping
 * clip is timed in Update, which calls stop once the clip's length has passed, so Stop is also
 * sent without an explicit call.
 */
using UnityEngine;

public class GTUIAnimEffect : MonoBehaviour {
    public enum EventId
    {
         Ready = 0
        ,Begin
        ,Stop
    }
    public class Event
    {
        public EventId eveId;
        public GTUIAnimEffect animObj;

        public Event(EventId ei, GTUIAnimEffect obj)
        {
            eveId = ei;
            animObj = obj;
        }
    }
    public GameObject m_Receiver;
	public string m_Del;
    public AnimationClip m_Clip;
    private Animation m_Animation;
    /// <summary>
    /// -1 means idle or looping; 0 and up is the elapsed seconds of a non-looping play; -2 means
    /// finished, with stop due on the next frame.
    /// </summary>
    private float m_CurrentTime = -1;
	void Start () {
        string receiverName;
        if(m_Receiver == null)
        {            
            receiverName = "null";
            GTDebug.LogWarning("UIAnimEffect init warning!receiver is null!object name="+name);
        }
        else
        {
            receiverName = m_Receiver.name;
        }
        if(m_Clip == null) {
            GTDebug.LogError("UIAnimEffect init error!clip is null!object name=" + name + ",receiver Name=" + receiverName);
        }
        notifyMessage(new Event(EventId.Ready , this));
    }
	public void begin(){
        if(m_Clip == null)
        {
            return;
        }
        anim.enabled = true;
		anim.Stop ();		
		anim.Play(m_Clip.name);
        if(m_Clip.wrapMode != WrapMode.Loop)
        {
            m_CurrentTime = 0f;
        }
        notifyMessage(new Event(EventId.Begin, this));
    }

	public void stop(){
        if(m_Clip == null)
        {
            return;
        }
        m_CurrentTime = -1;
		anim.Stop ();
        anim.enabled = false;
        notifyMessage(new Event(EventId.Stop, this));
    }

    void notifyMessage(Event eve)
    {
        if (m_Receiver != null && !string.IsNullOrEmpty(m_Del))
        {
            // RequireReceiver makes Unity log an error if m_Receiver has no method named m_Del.
            m_Receiver.SendMessage(m_Del, eve, SendMessageOptions.RequireReceiver);
        }
    }

    public void setClip(AnimationClip clip) {            
        m_Clip = clip;
        anim.AddClip(clip, clip.name);
    }

 

    Animation anim{
        get{
            // The first access adds the Animation component and registers the current m_Clip, so
            // begin needs no earlier setup.
            if(m_Animation == null){
				m_Animation =  gameObject.AddComponent<Animation>();
                if(m_Clip != null) {
                    m_Animation.AddClip(m_Clip,m_Clip.name);
                }
			}
			return m_Animation;
		}
	}
	void Update () {
        if(m_CurrentTime >= 0) {
            m_CurrentTime += Time.deltaTime;
            // For a 1.0 s clip at 0.5 s frames, the second Update after begin reaches 1.0 and
            // marks -2, and the third calls stop.
            if(m_CurrentTime >= m_Clip.length) {
                m_CurrentTime = -2;
            }
        }
        else if(m_CurrentTime == -2) {
            stop();
        }
	}
}
