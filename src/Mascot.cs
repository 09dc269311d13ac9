/*
 * Displays a character that turns with the main camera's yaw each frame and mirrors itself to face
 * a target on screen. Its visible body is a child object that is rebuilt on every SetMotion call.
 * The body comes either from a prefab or from a bare object carrying an LWFObjectEx, which is then
 * loaded with an animation file. A caller that calls SetMotion before Start keeps that motion,
 * because Start only loads the idle file when no body exists yet.
 */
using UnityEngine;

public class Mascot : MonoBehaviour
{
    [SerializeField]
    private float m_bodyScale;

    [SerializeField]
    private string m_idleFile;

    [SerializeField]
    private string m_walkFile;

    [SerializeField]
    private GameObject m_bodyPrefab;

    public Transform target;

    private Transform m_transform;

    private GameObject m_body;

    private void Awake()
    {
        m_transform = transform;
    }

    private void Start()
    {
        if (m_body == null)
        {
            SetMotion(m_idleFile);
        }
    }

    private void Update()
    {
		Camera camera = Camera.main;

        if (camera != null)
		{
            // Y回転を反映
			Vector3 rot = camera.transform.rotation.eulerAngles;
			Vector3 cur = m_transform.rotation.eulerAngles;
			cur.y = rot.y;
			m_transform.rotation = Quaternion.Euler(cur);

            if (target)
            {
                // モデルの向いている方向から左右が逆だったら反転させる
                Vector3 pos = camera.WorldToScreenPoint(m_transform.position);
                Vector3 tgt = camera.WorldToScreenPoint(target.position);
                // Keeps localScale.x negative exactly when the mascot is left of the target on
                // screen. For example, a mascot at screen x 100 and a target at 300 with scale.x 1
                // gives true != false, so the scale flips to -1.
                if ((pos.x < tgt.x) != (m_transform.localScale.x < 0f))
                {
                    m_transform.localScale = new Vector3(m_transform.localScale.x * -1f, m_transform.localScale.y, m_transform.localScale.z);
                }
            }
        }
    }

    /// <summary>
    /// モーション切り替え
    /// </summary>
    public void SetMotion(string lwfName)
    {
        // 破棄
		if (m_body) Destroy(m_body);

        // 生成
        if (m_bodyPrefab == null)
        {
            m_body = new GameObject("Body", typeof(LWFObjectEx));
        }
        else
        {
            m_body = Utility.Instantiate(m_bodyPrefab);
            m_body.name = "Body";
        }

        // 親子付け
        Transform modelTransform = m_body.transform;
        // The body is parented and reset to the origin, so it inherits the yaw and the x-flip that
        // Update applies to this object.
        modelTransform.parent = m_transform;
        modelTransform.localPosition = Vector3.zero;
        modelTransform.localRotation = Quaternion.identity;
        // The body's scale is uniform and is replaced on each call. The flip set in Update lives
        // on the parent, so rebuilding the body does not undo it.
        modelTransform.localScale = Vector3.one * m_bodyScale;

        // モーション切り替え
        LWFObjectEx lwfObj = m_body.GetComponent<LWFObjectEx>();
        if (lwfObj != null)
        {
            lwfObj.Load(lwfName);
            // Shifts the root movie by half its width to the left and by its full height. For
            // example, a 200x100 file moves by (-100, -100).
            lwfObj.lwf.rootMovie.Move(lwfObj.lwf.width * -0.5f, -lwfObj.lwf.height);
        }
    }

    public void SetMotion(MascotMotionID motionID)
    {
        // Motion IDs other than these two leave the current body unchanged.
        switch (motionID)
        {
            case MascotMotionID.Building:
                SetMotion(m_idleFile);
                break;
            case MascotMotionID.Completed:
                SetMotion(m_walkFile);
                break;
        }
    }

    public void SetPotition(Vector3 position)
    {
        m_transform.position = position;
    }

    public void Suicide()
    {
        Destroy(gameObject);
    }
}
