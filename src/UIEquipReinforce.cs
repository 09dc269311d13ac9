/*
 * Drives an equipment reinforcement screen where reinforcement points and three tiers of stones
 * are spent to raise a base equipment's level. Create builds either this screen or the tutorial
 * variant. Start waits for the EquipExpTable data, binds LWF buttons and events, and shows the
 * equipment through SetEquipBase. Presses raise per-type counts in ReinforceTypeData; CulcAfterLv
 * turns them into a capped level preview and UpdateLayoutAfterCount recomputes what is left and
 * still addable. Confirming sends the request, and a successful reply runs MovingMaterial, Flash,
 * LvUp and Result, each advanced by animation callbacks, before returning to Portal.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIEquipReinforce : MonoBehaviour
{
    /// <summary>
    /// LWF path of the base-item movie. SetEquipBase plays the equipment's label on it, while the
    /// other calls write the same prefix out in full.
    /// </summary>
    private const string kBasePath = "_root.build_up_base_item";

    #region SERIALIZE
    [SerializeField] protected GameObject m_mainObj;
    [SerializeField] protected LWFObjectEx m_layout;
    [SerializeField] protected LWFObjectEx m_layoutBtnSet;
    [SerializeField] protected LWFObjectEx m_layoutLight;
    [SerializeField] protected LWFObjectEx m_layoutFlash;
    [SerializeField] protected LWFObjectEx m_layoutLvUp;
    [SerializeField] protected UIControl m_control;
    [SerializeField] protected EquipThumb m_thumb;
    /// <summary>
    /// One entry per Type. Start indexes the entries by their type field, so two entries with the
    /// same type make Dictionary.Add throw, and a missing type makes the later lookups throw.
    /// </summary>
    [SerializeField] protected ReinforceTypeData[] m_typeDataArr;
    [SerializeField] protected LWFObjectEx[] m_layoutNumCnt;
    /// <summary>
    /// Stagger between material effects: the first starts after one span and each later one a
    /// further span later.
    /// </summary>
    [SerializeField] protected float m_effectDelaySpan;
    [SerializeField] protected GameObject m_evoPref;
    [SerializeField] protected GameObject m_listPrefab;
    /// <summary>
    /// Read from a throwaway instance in Create when the tutorial is not finished.
    /// </summary>
    [SerializeField] protected GameObject m_tutorialPrefab;
    [SerializeField] private GameObject m_SubMenuPref;
    #endregion SERIALIZE

    /// <summary>
    /// Equipment being reinforced. Create sets it before Start runs, and Import updates it in place
    /// after a successful request.
    /// </summary>
    protected EquipData m_equipBase;
    /// <summary>
    /// Level captured just before a normal request; the level-up animation starts from it.
    /// </summary>
    private int m_beforeLv;
    /// <summary>
    /// Level currently shown during the LvUp step. OnLvUpEffectEnd compares it with m_afterLv to
    /// decide whether to show the final level or finish.
    /// </summary>
    private int m_lvUpCrrentLv;
    /// <summary>
    /// Previewed level after spending the selected counts. CulcAfterLv caps it at levelMax, while
    /// the MaxCount loops set it uncapped as they run.
    /// </summary>
    private int m_afterLv;
    /// <summary>
    /// Levels selected beyond levelMax. CulcAfterLv sets it only when the preview is over the cap,
    /// only Reset clears it, and the confirm message shows it.
    /// </summary>
    private int m_remainderLv;
    /// <summary>
    /// Main parameter (attack or defense) at m_afterLv, computed by GetAfterParam.
    /// </summary>
    private int m_afterParam;
    protected Dictionary<Type, ReinforceTypeData> m_typeDataList;
    /// <summary>
    /// List screen handed to Create, if any. OnBaseSelect creates a new list only when this is
    /// null.
    /// </summary>
    private UIEquipReinforceList m_itemList;

    protected Step m_step;
    /// <summary>
    /// Popup or request object that blocks OnBaseSelect, ConfirmReinforce and Back while it exists.
    /// It is a UnityEngine.Object, so Unity's equality and bool conversion treat it as null or
    /// false once it is destroyed.
    /// </summary>
    protected Object m_lock;
    private System.Action m_closeCallback;
    /// <summary>
    /// Material effects still in flight. OnMovingMaterialEnd counts it down to zero.
    /// </summary>
    private int m_effectCount;

    /// <summary>
    /// Phases in order. Portal waits for input, MovingMaterial flies one effect per used type,
    /// Flash and LvUp play animations, and Result refreshes the screen and returns to Portal.
    /// </summary>
    protected enum Step
    {
        Portal,
        MovingMaterial,
        Flash,
        LvUp,
        Result,
    }

    /// <summary>
    /// Order matters. SetEquipBase and OnReinforceEnded map stone slot i of GetReinforceItemIdArr
    /// to the value at index i+1, so the three stone kinds must follow Pt in this order.
    /// </summary>
    protected enum Type
    {
        Pt,
        RStone,
        SRStone,
        SSRStone,
    }

    /// <summary>
    /// Before the tutorial's FINISH_RESULT flag is set, the normal prefab is instantiated only to
    /// read m_tutorialPrefab. The tutorial screen is built from it with the same callback and
    /// equipment, then the throwaway instance and any given list are destroyed; the list is not
    /// handed on. Otherwise the prefab instance is returned with the callback, equipment and list
    /// stored.
    /// </summary>
    public static UIEquipReinforce Create(GameObject prefab, EquipData equipBase, System.Action closeCallback = null, UIEquipReinforceList list = null)
    {
        if(!Work.tutorial.CheckEndFlag(TutorialPopupData.End_Tutorial_Status.FINISH_RESULT)) // チュートリアル中
        {
            if(list != null)
            {
                TransitionManager.Inst.InitLeaveTransition(list.gameObject);
            }

            UIEquipReinforce common = Utility.Instantiate<UIEquipReinforce>(prefab);
            UITutorialReinforce tutorial = Utility.Instantiate<UITutorialReinforce>(common.m_tutorialPrefab);

            tutorial.m_closeCallback = closeCallback;
            tutorial.m_equipBase = equipBase;

            if(list != null)
            {
                Destroy(list.gameObject);
            }            
            Destroy(common.gameObject);
            return tutorial;
        }
        else // 通常の強化
        {
            UIEquipReinforce reinforce = Utility.Instantiate<UIEquipReinforce>(prefab);
            reinforce.m_closeCallback = closeCallback;
            reinforce.m_equipBase = equipBase;
            reinforce.m_itemList = list;
            return reinforce;
        }
    }

    /// <summary>
    /// Runs the close callback once and clears it so it cannot fire twice.
    /// </summary>
    private void OnDestroy()
    {
        if (m_closeCallback != null)
        {
            m_closeCallback.Invoke();
            m_closeCallback = null;
        }
    }

    /// <summary>
    /// Coroutine that registers the type data, waits for the exp table, binds buttons and animation
    /// events, and then shows the base equipment or falls back to the list screen.
    /// </summary>
    protected virtual IEnumerator Start()
    {
        m_typeDataList = new Dictionary<Type, ReinforceTypeData>();
        foreach (ReinforceTypeData data in m_typeDataArr)
        {
            m_typeDataList.Add(data.type, data);
            // Every type starts addable; UpdateLayoutAfterCount later recalculates the flag from
            // the counts.
            data.addable = true;
        }

        // The callback sets loaded even when OnEquipExpTableEnded returns early on an error, so
        // the wait below ends once the request answers.
        bool loaded = Work.IsLoadedEquipExpTable();
        if (!loaded)
        {
            m_lock = ApiCommand.EquipExpTable(this.gameObject, (r, e) => {OnEquipExpTableEnded(r, e); loaded = true;});
            LoadingIcon.Add(m_lock);
        }

        // Polls once per frame until the table is present.
        while (!loaded)
        {
            yield return null;
        }

        // Pt tracks the user's reinforcement points. The stones get their owned counts in
        // SetEquipBase.
        m_typeDataList[Type.Pt].beforeCnt = Work.userData.reainforcePt;
        m_typeDataList[Type.Pt].lvRate = 1;
        m_typeDataList[Type.RStone].lvRate = 1;
        m_typeDataList[Type.SRStone].lvRate = 5;
        m_typeDataList[Type.SSRStone].lvRate = 10;
        // useRate is the number of stones one press consumes: 10 R, 5 SR or 1 SSR. Every press of
        // any type adds one level, because GetUpLv returns btnCnt.
        m_typeDataList[Type.RStone].useRate = 10;
        m_typeDataList[Type.SRStone].useRate = 5;
        m_typeDataList[Type.SSRStone].useRate = 1;

        m_layout.Load(m_layout.lwfName, false);
        m_layout.AddButtonReleaseHandler("in_hit_btn_basechange", OnBaseSelect);
        m_layout.AddButtonReleaseHandler("in_hit_btn_evo", OnEvolution);

        string basePath = m_typeDataList[Type.Pt].mcBasePath;
        // The Pt buttons live under Pt's own mcBasePath. The stone buttons below use fixed root
        // paths with a shared suffix.
        m_layout.AddButtonReleaseHandler(basePath + ".btn_lv1up_m.in_hit_btn_lv1up", () => { AddCount(Type.Pt); });
        m_layout.AddButtonReleaseHandler(basePath + ".btn_maxup.in_hit_btn_maxup", () => { MaxCount(Type.Pt); });
        string focus = ".btn_lv1up.in_hit_btn_lv1up";
        m_layout.AddButtonReleaseHandler("_root.btn_rare_stone_base" + focus, () => { AddCount(Type.RStone); });
        m_layout.AddButtonReleaseHandler("_root.btn_s_rare_stone_base" + focus, () => { AddCount(Type.SRStone); });
        m_layout.AddButtonReleaseHandler("_root.btn_ss_rare_stone_base" + focus, () => { AddCount(Type.SSRStone); });

        m_layoutLight.Load(m_layoutLight.lwfName, false);
        // When the base-item target movie reports its position, the equipment thumbnail is placed
        // there. The light layout is centered on it by subtracting half its width and adding half
        // its height, with y negated between LWF and Unity coordinates.
        m_layout.AddMovieEventHandler("_root.build_up_base_item.img_base_tgt", null, null, null, null, (m) =>
        {
            LWF.Point pos = m.parent.LocalToGlobal(new LWF.Point(m.x, m.y));
            Utility.SetLocalXY(m_thumb.transform, pos.x, -pos.y);
            Utility.SetLocalXY(m_layoutLight.transform, pos.x - m_layoutLight.lwf.width * 0.5f, -pos.y + m_layoutLight.lwf.height * 0.5f);
        });

        m_layoutFlash.Load(m_layoutFlash.lwfName, false);
        // Flash stays hidden until Step.Flash, and its end event moves on to LvUp.
        m_layoutFlash.GotoAndPlayMovie("_root", "invisible", false);
        m_layoutFlash.AddEventHandler("end", (movie, button) => {
            SetStep(Step.LvUp);
        });

        m_layoutLvUp.Load(m_layoutLvUp.lwfName, false);
        m_layoutLvUp.GotoAndPlayMovie("_root", "level_up", false);
        // Each end of the level-up animation calls OnLvUpEffectEnd, which either shows the final
        // level and plays again or finishes.
        m_layoutLvUp.AddEventHandler("end", (movie, button) => {
            OnLvUpEffectEnd();
        });

        foreach (Type type in m_typeDataList.Keys)
        {
            m_typeDataList[type].InitThumb(m_layout);

            // Types without a counter are skipped. The counter shows useRate, the number of stones
            // one press costs.
            if(m_typeDataList[type].numCounter != null)
            {
                m_typeDataList[type].numCounter.Load(m_typeDataList[type].numCounter.lwfName, false);
                m_typeDataList[type].numCounter.SetNumberMovie("_root.material_have_counter", m_typeDataList[type].useRate);
            }            
        }

        m_layoutBtnSet.Load(m_layoutBtnSet.lwfName, false);
        m_layoutBtnSet.AddButtonReleaseHandler("in_hit_btn_build_up", ConfirmReinforce);
        m_layoutBtnSet.AddButtonReleaseHandler("in_hit_btn_reset", Reset);

        // Without a base equipment, the list screen is created instead and this screen is
        // destroyed.
        if (m_equipBase != null)
        {
            SetEquipBase(m_equipBase);
        }
        else
        {
            UIEquipReinforceList.Create(m_listPrefab, true);
            Destroy(gameObject);
        }
    }

    private void Update()
    {
        // While the materials fly, each moving thumbnail follows its effect's center every frame.
        // Types without a thumbnail or an effect are skipped.
        if (m_step == Step.MovingMaterial)
        {
            foreach (Type type in m_typeDataList.Keys)
            {
                ReinforceTypeData data = m_typeDataList[type];
                if (data.movingThumb != null && data.effect != null)
                {
                    Utility.SetXY(data.movingThumb.gameObject.transform, data.effect.GetCenterPos());
                }
            }
        }
    }

    /// <summary>
    /// Redraws from m_equipBase when one is set, and shows the reinforcement marquee.
    /// </summary>
    private void OnEnable()
    {
        if (m_equipBase != null)
        {
            SetEquipBase(m_equipBase);
        }

        MenuDock.ShowMarquee(Lang.Get(Lang.Marquee.Reinforce));
    }

    /// <summary>
    /// Disabling the screen destroys it, which also leads to OnDestroy and its close callback.
    /// </summary>
    private void OnDisable()
    {
        GameObject.Destroy(gameObject);
    }

    /// <summary>
    /// Every step is entered only through here. MovingMaterial, Flash and LvUp are advanced by
    /// animation callbacks, not by input.
    /// </summary>
    protected virtual void SetStep(Step step)
    {
        m_step = step;
        switch (m_step)
        {
            case Step.Portal:
                m_layoutLight.gameObject.SetActive(false);
                m_mainObj.SetActive(true);
                m_layoutBtnSet.gameObject.SetActive(true);
                break;
            case Step.MovingMaterial:
                // Input stays disabled until Step.Result validates it again.
                InputEvent.Invalidate();
                m_layoutLight.gameObject.SetActive(true);
                m_layoutLight.GotoAndPlayMovie("_root", "begin", false);
                m_effectCount = 0;
                // The delay grows with each used type. With a span of 0.2, the effects start at
                // 0.2, 0.4 and 0.6 seconds in dictionary enumeration order.
                float delay = m_effectDelaySpan;
                Vector3 basePos = m_layout.transform.position;
                foreach (Type type in m_typeDataList.Keys)
                {
                    ReinforceTypeData data = m_typeDataList[type];
                    // Types with no presses send no material and get no effect, so m_effectCount
                    // equals the number of used types.
                    if (data.btnCnt <= 0)
                    {
                        continue;
                    }

                    m_effectCount++;
                    if (data.movingThumb != null)
                    {
                        data.movingThumb.gameObject.SetActive(true);
                        Utility.SetLocalXY(data.movingThumb.gameObject.transform, data.thumbLocalPos);
                    }                    
                    // Each effect flies from the type's thumbnail (layout position plus
                    // thumbLocalPos) to the equipment thumbnail and calls OnMovingMaterialEnd when
                    // done.
                    data.effect = ReinforceEffect.Create(basePos + data.thumbLocalPos, m_thumb.transform.position, data.attribute, delay, 0.5f, OnMovingMaterialEnd);
                    delay += m_effectDelaySpan;
                }
                break;
            case Step.Flash:
                foreach (Type type in m_typeDataList.Keys)
                {
                    ReinforceTypeData data = m_typeDataList[type];
                    if (data.movingThumb != null)
                    {
                        data.movingThumb.gameObject.SetActive(false);
                    }
                }
                m_layoutFlash.GotoAndPlayMovie("_root", "flash_start", false);
                break;
            case Step.LvUp:
                // The shown level starts at the level before the request; OnLvUpEffectEnd raises
                // it.
                m_lvUpCrrentLv = m_beforeLv;
                m_layoutLvUp.GotoAndPlayMovie("_root", "level_up", false);
                m_layoutLvUp.UpdateLWF();
                m_layoutLvUp.GotoAndPlayMovie("_root.build_up_pop_base", "start", false);
                break;
            case Step.Result:
                // Result re-enables input, redraws the equipment with the imported values and
                // clears the counts. SetEquipBase already ends in Reset and Step.Portal, so the
                // screen lands back in Portal.
                InputEvent.Validate();
                SetEquipBase(m_equipBase);
                Reset();
                break;
        }
    }

    /// <summary>
    /// Shows the equipment's name, skill, icons and current stats, loads the stone slots' owned
    /// counts and thumbnails, then clears all selections and enters Portal. The after counters
    /// written here from m_afterParam and m_afterLv are overwritten by CulcAfterLv inside Reset.
    /// </summary>
    private void SetEquipBase(EquipData equip)
    {
        m_equipBase = equip;
        m_layout.SetText("txt_name", equip.name);
        m_layout.SetText("txt_skill_name", Work.db_master.GetSkill(equip.skillID).name);
        m_layout.GotoAndPlayMovie(kBasePath, equip.GetLabel(), false);
        m_layout.GotoAndPlayMovie("_root.build_up_base_item.rarity_icn_set", Work.db.GetRarity(equip.rarity).label, false);
        m_layout.GotoAndPlayMovie("_root.build_up_base_item.attribute_icn_set", Work.db.GetAttribute(equip.attribute).label, false);
        m_layout.UpdateLWF();

        // Arms show critical and attack; other equipment shows defense.
        if (equip.isArms)
        {
            m_layout.SetNumberMovie("_root.build_up_base_item.arms_critical_counter", equip.critical);
            m_layout.SetNumberMovie("_root.build_up_base_item.arms_attack_counter", equip.param);
            m_layout.SetNumberMovie("_root.build_up_base_item.arms_after_attack_counter", m_afterParam);
        }
        else
        {
            m_layout.SetNumberMovie("_root.build_up_base_item.armor_defense_counter", equip.param);
            m_layout.SetNumberMovie("_root.build_up_base_item.armor_after_defense_counter", m_afterParam);
        }
        m_layout.SetNumberMovie("_root.build_up_base_item.lv_counter", equip.level);
        m_layout.SetNumberMovie("_root.build_up_base_item.lv_max_counter", equip.levelMax);
        m_layout.SetNumberMovie("_root.build_up_base_item.lv_after_counter", m_afterLv);
        m_layout.SetNumberMovie("_root.build_up_base_item.lv_after_max_counter", equip.levelMax);

        string[] stoneFileNameList = new string[]{"r", "sr", "ssr" };
        // idArr[i] is the stone item for slot i. types[i+1] skips Pt, and stoneFileNameList[i]
        // names the matching texture movie.
        int[] idArr = equip.GetReinforceItemIdArr();
        Type[] types = (Type[])System.Enum.GetValues(typeof(Type));
        for (int i = 0; i < idArr.Length; i++)
        {
            int id = idArr[i];

            ReinforceTypeData data = m_typeDataList[types[i+1]];
            data.beforeCnt = Work.userData.GetItemNum(id);
            data.attribute = equip.attribute;

            // An id of 0 means no stone for that slot, so both thumbnails are cleared and the
            // fixed one is hidden. Its owned count is still read with GetItemNum(0).
            if (id != 0)
            {
                data.itemThumb.gameObject.SetActive(true);
                data.itemThumb.SetItem(id, ItemThumbnail.Type.Item);
                data.movingThumb.SetItem(id, ItemThumbnail.Type.Item);
            }
            else
            {
                data.itemThumb.Clear();
                data.itemThumb.gameObject.SetActive(false);
                data.movingThumb.Clear();
            }

            // The item id, as text, is the label played on the stone texture movie.
            m_layout.GotoAndPlayMovie("tex_" + stoneFileNameList[i] + "_stone", id.ToString(), false);
        }
        Reset();
        SetStep(Step.Portal);
        m_thumb.SetEquip(equip);
    }

    /// <summary>
    /// On error nothing is imported; Start's wait still ends through its callback.
    /// </summary>
    private void OnEquipExpTableEnded(CommandResult result, CommandError error)
    {
        if (error != null)
        {
            return;
        }

        Work.Import(result, null);
    }

    /// <summary>
    /// A missing result, a nonzero error code or a missing child unlocks the control and leaves the
    /// screen in Portal. On success the equipment and user data are imported, the owned counts are
    /// refreshed and the animation sequence begins. The control stays invalid until Reset runs in
    /// Result.
    /// </summary>
    protected virtual void OnReinforceEnded(CommandResult result, CommandError error)
    {
        if (result == null)
        {
            m_control.SetInvalid(false);
            return;
        }

        int errorCode = result.GetInt("error");
        if (errorCode != 0)
        {
            Debug.LogWarning("Reinforce Error. " + errorCode);
            m_control.SetInvalid(false);
            return;
        }

        CommandResult evolutionResult = result.GetChild("reinforce_result");
        if (evolutionResult == null)
        {
            Debug.LogWarning("reinforce_result not found.");
            m_control.SetInvalid(false);
            return;
        }

        CommandResult user_netInfo = result.GetChild("user");
        if (user_netInfo == null)
        {
            Debug.LogWarning("reinforce_result not found.");
            m_control.SetInvalid(false);
            return;
        }

        m_equipBase.Import(evolutionResult);
        Work.userData.Import(user_netInfo);

        // The counts are refreshed now so that the later SetEquipBase and Reset compute
        // availability from what is left after spending.
        m_typeDataList[Type.Pt].beforeCnt = Work.userData.reainforcePt;

        int[] idArr = m_equipBase.GetReinforceItemIdArr();
        Type[] types = (Type[])System.Enum.GetValues(typeof(Type));
        for (int i = 0; i < idArr.Length; i++)
        {
            ReinforceTypeData data = m_typeDataList[types[i + 1]];
            data.beforeCnt = Work.userData.GetItemNum(idArr[i]);
        }

        SetStep(Step.MovingMaterial);
    }

    /// <summary>
    /// Each arriving effect shakes the light. The last one, which brings the count back to 0,
    /// starts the flash.
    /// </summary>
    private void OnMovingMaterialEnd()
    {
        m_effectCount--;
        m_layoutLight.GotoAndPlayMovie("_root", "vib", false);
        if (m_effectCount == 0)
        {
            SetStep(Step.Flash);
        }
    }

    /// <summary>
    /// Called at each end of the level-up animation. The first call after LvUp jumps the shown
    /// level straight to m_afterLv, updates the attack or defense counter and plays build_up. The
    /// next end finds the levels equal and goes to Result. For example, going from 12 to 18 shows
    /// 18 on the first call and then finishes.
    /// </summary>
    private void OnLvUpEffectEnd()
    {
        if (m_afterLv > m_lvUpCrrentLv)
        {
            m_lvUpCrrentLv = m_afterLv;
            m_layout.SetNumberMovie("_root.build_up_base_item.lv_counter", m_lvUpCrrentLv);
            int param = m_equipBase.GetAfterParam(m_afterLv);
            if (m_equipBase.isArms)
            {
                m_layout.SetNumberMovie("_root.build_up_base_item.arms_attack_counter", param);
            }
            else
            {
                m_layout.SetNumberMovie("_root.build_up_base_item.armor_defense_counter", param);
            }
            if (m_afterLv == m_lvUpCrrentLv)
            {
                m_layoutLvUp.GotoAndPlayMovie("_root", "build_up", false);
                m_layoutLvUp.UpdateLWF();
                m_layoutLvUp.GotoAndPlayMovie("_root.build_up_pop_base", "build_up_start", false);
            }
            else
            {
                m_layoutLvUp.GotoAndPlayMovie("_root.build_up_pop_base", "start", false);
            }
        }
        else
        {
            SetStep(Step.Result);
        }
    }

    /// <summary>
    /// Starts this screen's leave transition and opens the evolution screen for the same equipment.
    /// </summary>
    protected virtual void OnEvolution()
    {
        TransitionManager.Inst.InitLeaveTransition(gameObject);
        UIEquipEvolution.Create(m_evoPref, m_equipBase, null, null);
    }

    /// <summary>
    /// Works only in Portal. It either announces that nothing is selected or asks for confirmation,
    /// and a Yes answer leads to ExecReinforce.
    /// </summary>
    private void ConfirmReinforce()
    {
        if (m_step != Step.Portal)
        {
            return;
        }

        // Nothing is selected when the preview level equals the current one, so only a notice is
        // shown. Keeping it in m_lock blocks the other actions while it is open.
        if (m_afterLv == m_equipBase.level)
        {
            m_lock = MessagePopup.Check(Lang.Get(Lang.Equip.ReinforceAnnounce2), null, Lang.Get(Lang.Equip.ReinforceTitle));
            return;
        }

        if (m_lock == null)
        {
            string message = Lang.Get(Lang.Equip.ReinforceConfirm);
            // Adds a line with the levels selected past levelMax when there are any.
            if (m_remainderLv > 0)
            {
                message += ("\n" + Lang.Format(Lang.Equip.ReinforceRemainderLv, m_remainderLv));
            }
            m_lock = MessagePopup.YesNo(message, ExecReinforce, null, Lang.Get(Lang.Equip.ReinforceTitle));
        }
    }

    /// <summary>
    /// Locks the control and sends the request; OnReinforceEnded handles the reply.
    /// </summary>
    private void ExecReinforce()
    {
        m_control.SetInvalid(true);

        // The tutorial request sends only the serial number, not the selected counts, and leaves
        // m_beforeLv unchanged.
        if (!Work.tutorial.CheckEndFlag(TutorialPopupData.End_Tutorial_Status.FINISH_RESULT)) // チュートリアル中
        {
            m_lock = ApiCommand.TutorialReinforce(gameObject, m_equipBase.serialNo, OnReinforceEnded);
            LoadingIcon.Add(m_lock);
        }
        else
        {
            // Stones are sent as amounts, presses times useRate, so 2 R presses and 1 SSR press
            // send 20, 0 and 1. Points are sent as the Pt press count, which is a number of levels
            // rather than points.
            int[] stoneCntArr = new int[]
            {
                m_typeDataList[Type.RStone].btnCnt * m_typeDataList[Type.RStone].useRate,
                m_typeDataList[Type.SRStone].btnCnt * m_typeDataList[Type.SRStone].useRate,
                m_typeDataList[Type.SSRStone].btnCnt * m_typeDataList[Type.SSRStone].useRate,
            };
            m_beforeLv = m_equipBase.level;
            m_lock = ApiCommand.ReinforceEquip(gameObject, m_equipBase.serialNo, m_typeDataList[Type.Pt].btnCnt, stoneCntArr, OnReinforceEnded);
            LoadingIcon.Add(m_lock);
        }
    }

    /// <summary>
    /// Clears every count and the remainder, redraws the previews and buttons, updates the boost
    /// icon and unlocks the control.
    /// </summary>
    private void Reset()
    {
        foreach (Type type in m_typeDataList.Keys)
        {
            m_typeDataList[type].btnCnt = 0;
        }
        m_remainderLv = 0;
        CulcAfterLv();
        UpdateLayoutAfterCount();
        m_layoutBtnSet.GotoAndPlayMovie("_root.summary_btn_set.btn_reset", "off", false);
        m_layoutBtnSet.GotoAndPlayMovie("_root.summary_btn_set.btn_build_up", "off", false);

        // When any active campaign of kind 3 exists, the boost icon shows build_pt_half; otherwise
        // it is hidden.
        int eventId = 3;
        List<CampaignData> activeCampaignlist = Work.campaign.GetKindListWithActive(eventId);
        if (activeCampaignlist != null && activeCampaignlist.Count > 0)
        {
            m_layout.GotoAndPlayMovie("_root.boost_icn_set", "build_pt_half", false);
        }
        else
        {
            m_layout.GotoAndPlayMovie("_root.boost_icn_set", "invisible", false);
        }
        m_layout.UpdateLWF();
        m_control.SetInvalid(false);
    }

    /// <summary>
    /// Returns to choosing the base equipment. A new list is created only when none came through
    /// Create, and this screen is destroyed either way.
    /// </summary>
    protected void OnBaseSelect()
    {
        if (m_lock != null)
        {
            return;
        }

        TransitionManager.Inst.InitLeaveTransition(gameObject);

        if (m_itemList == null)
        {
            m_lock = UIEquipReinforceList.Create(m_listPrefab, true);
        }
        Destroy(gameObject);
    }

    /// <summary>
    /// Ignored while m_lock still exists or input is invalid.
    /// </summary>
    public virtual void Back()
    {
        if (m_lock || InputEvent.invalid)
        {
            return;
        }
        TransitionManager.Inst.InitLeaveTransition(gameObject);
        Destroy(gameObject);
    }

    /// <summary>
    /// Adds one level of the given type, and Pt stops at levelMax. A stone press at levelMax trades
    /// instead: one Pt press is taken back and the stone press added, so the level stays at the cap
    /// while points are replaced by stones. With no Pt presses left, the stone press does nothing.
    /// </summary>
    protected virtual void AddCount(Type type)
    {
        ReinforceTypeData data = m_typeDataList[type];
        if (!data.addable)
        {
            return;
        }

        if (type == Type.Pt)
        {
            if (IsMaxOfAfterLv())
            {
                return;
            }
        }
        else
        {
            // ptで超過充填済みの場合
            if (IsMaxOfAfterLv())
            {
                // 石をカウントする代わりにptで充填されていた数をデクリメント
                if (m_typeDataList[Type.Pt].btnCnt > 0)
                {
                    m_typeDataList[Type.Pt].btnCnt--;
                }
                else
                {
                    return;
                }
            }
        }

        // Any selection switches the reset and reinforce buttons on.
        m_layoutBtnSet.GotoAndPlayMovie("_root.summary_btn_set.btn_reset", "on", false);
        m_layoutBtnSet.GotoAndPlayMovie("_root.summary_btn_set.btn_build_up", "on", false);
        data.btnCnt++;
        CulcAfterLv();
        UpdateLayoutAfterCount();
        // At the cap, or when this type runs out, a second redraw is queued 0.1 seconds later by
        // name through MonoBehaviour.Invoke.
        if (IsMaxOfAfterLv() || !data.addable)
        {
            Invoke("UpdateLayoutAfterCount", 0.1f);
        }
    }

    /// <summary>
    /// Repeats single presses of one type until it can no longer be added. Each pass recomputes the
    /// remaining count, the addable flag and the uncapped m_afterLv inline, because IsMaxOfAfterLv
    /// reads m_afterLv and the loop condition depends on it.
    /// </summary>
    private void MaxCount(Type type)
    {
        ReinforceTypeData data = m_typeDataList[type];
        if (!data.addable)
        {
            return;
        }

        if (type == Type.Pt)
        {
            while (data.addable && !IsMaxOfAfterLv())
            {
                data.btnCnt++;

                // after is the total points for btnCnt levels, and delta is the cost of the next
                // level. The loop stops once the remaining points cannot pay delta or the cap is
                // reached.
                int after = m_equipBase.GetRequirePt(data.btnCnt);
                int delta = m_equipBase.GetRequirePt(data.btnCnt + 1) - after;

                data.afterCnt = data.beforeCnt - after;

                data.addable = (data.afterCnt >= delta) && !IsMaxOfAfterLv();

                m_afterLv = m_equipBase.level;
                foreach (Type t in m_typeDataList.Keys)
                {
                    m_afterLv += GetUpLv(m_typeDataList[t]);
                }
            }
        }
        else
        {
            // Stones keep being added below the cap, and at the cap for as long as Pt presses
            // remain to trade away one for one.
            while (data.addable && (!IsMaxOfAfterLv() || (IsMaxOfAfterLv() && m_typeDataList[Type.Pt].btnCnt != 0)))
            {
                if (IsMaxOfAfterLv())
                {
                    m_typeDataList[Type.Pt].btnCnt--;
                }

                data.btnCnt++;
                // For example, 25 R stones with useRate 10 leave 15 after one press, which is
                // still addable, and 5 after two, which ends the loop.
                data.afterCnt = data.beforeCnt - data.btnCnt * data.useRate;
                // This uses >= as UpdateLayoutAfterCount does. The redraw after the loop sets
                // addable again.
                data.addable = (data.afterCnt >= data.useRate) && (!IsMaxOfAfterLv() || (IsMaxOfAfterLv() && m_typeDataList[Type.Pt].btnCnt != 0));

                m_afterLv = m_equipBase.level;
                foreach (Type t in m_typeDataList.Keys)
                {
                    m_afterLv += GetUpLv(m_typeDataList[t]);
                }
            }
        }

        m_layoutBtnSet.GotoAndPlayMovie("_root.summary_btn_set.btn_reset", "on", false);
        m_layoutBtnSet.GotoAndPlayMovie("_root.summary_btn_set.btn_build_up", "on", false);
        CulcAfterLv();
        UpdateLayoutAfterCount();
        if (IsMaxOfAfterLv() || !data.addable)
        {
            Invoke("UpdateLayoutAfterCount", 0.1f);
        }
    }

    /// <summary>
    /// True once the preview reaches or passes levelMax.
    /// </summary>
    protected bool IsMaxOfAfterLv()
    {
        return m_afterLv >= m_equipBase.levelMax;
    }

    /// <summary>
    /// Adds each type's level gain to the current level, moves any excess past levelMax into
    /// m_remainderLv and caps the preview, then computes and shows the after parameter. For
    /// example, level 15 with max 20 and 3 Pt plus 4 SR presses gives 22, so m_remainderLv becomes
    /// 2 and m_afterLv 20. Below the cap, m_remainderLv keeps its earlier value.
    /// </summary>
    protected void CulcAfterLv()
    {
        m_afterLv = m_equipBase.level;
        foreach (Type type in m_typeDataList.Keys)
        {
            ReinforceTypeData data = m_typeDataList[type];
            m_afterLv += GetUpLv(data);
        }
        if (m_afterLv > m_equipBase.levelMax)
        {
            m_remainderLv = m_afterLv - m_equipBase.levelMax;
            m_afterLv = m_equipBase.levelMax;
        }
        m_afterParam = m_equipBase.GetAfterParam(m_afterLv);

        m_layout.SetNumberMovie("_root.build_up_base_item.lv_after_counter", m_afterLv);
        if (m_equipBase.isArms)
        {
            m_layout.SetNumberMovie("_root.build_up_base_item.arms_after_attack_counter", m_afterParam);
        }
        else
        {
            m_layout.SetNumberMovie("_root.build_up_base_item.armor_after_defense_counter", m_afterParam);
        }
    }

    /// <summary>
    /// Each press is worth exactly one level, whatever the type.
    /// </summary>
    private int GetUpLv(ReinforceTypeData data)
    {
        return data.btnCnt;
    }

    /// <summary>
    /// Recomputes every type's remaining count and addable flag from its presses, then redraws its
    /// counter and buttons. AddCount, MaxCount and Reset all rely on it to refresh addable.
    /// </summary>
    protected virtual void UpdateLayoutAfterCount()
    {
        foreach(Type type in m_typeDataList.Keys)
        {
            ReinforceTypeData data = m_typeDataList[type];

            if (data.type == Type.Pt)
            {
                // lv_up_counter shows the points to be spent: beforeCnt minus afterCnt, which
                // equals after.
                int after = m_equipBase.GetRequirePt(data.btnCnt);
                int delta = m_equipBase.GetRequirePt(data.btnCnt + 1) - after;

                data.afterCnt = data.beforeCnt - after;
                data.addable = (data.afterCnt >= delta) && !IsMaxOfAfterLv();

                m_layout.SetNumberMovie(data.mcBasePath + ".lv_up_counter", data.beforeCnt - data.afterCnt);
                m_layout.GotoAndPlayMovie(data.mcBasePath, "on", false);
                m_layout.GotoAndPlayMovie(data.mcBasePath + ".btn_lv1up_m", data.addable ? "reset" : "off", false);
                m_layout.GotoAndPlayMovie(data.mcBasePath + ".btn_maxup", data.addable ? "reset" : "off", false);
            }
            else
            {
                data.afterCnt = data.beforeCnt - data.btnCnt * data.useRate;
                // A stone stays addable at the cap only while a Pt press remains to trade,
                // matching AddCount.
                data.addable = (data.afterCnt >= data.useRate) && (!IsMaxOfAfterLv() || (IsMaxOfAfterLv() && m_typeDataList[Type.Pt].btnCnt != 0));
                m_layout.SetNumberMovie(data.mcBasePath + ".mats_counter", data.afterCnt);
                m_layout.GotoAndPlayMovie(data.mcBasePath, "on", false);
                m_layout.GotoAndPlayMovie(data.mcBasePath + ".btn_lv1up", data.addable ? "reset" : "off", false);
            }
            m_layout.UpdateLWF();
        }
    }

    /// <summary>
    /// Per-type settings from the inspector (paths, thumbnails, counter), plus runtime state hidden
    /// from it: rates, presses, owned and remaining counts, the addable flag, the attribute and the
    /// active effect.
    /// </summary>
    [System.Serializable]
    protected class ReinforceTypeData
    {
        public Type type;
        public string mcBasePath = string.Empty;
        public string mcPath = string.Empty;
        public string thumbPath = string.Empty;
        public ItemThumbnail itemThumb;
        public ItemThumbnail movingThumb;

        public LWFObjectEx numCounter;

        [HideInInspector] public int lvRate;
        [HideInInspector] public int useRate;

        /// <summary>
        /// Presses selected, one level each.
        /// </summary>
        [HideInInspector] public int btnCnt;
        /// <summary>
        /// Owned amount: points for Pt, stones for the other types.
        /// </summary>
        [HideInInspector] public int beforeCnt;
        /// <summary>
        /// Amount left after the selected presses.
        /// </summary>
        [HideInInspector] public int afterCnt;
        [HideInInspector] public bool addable;

        [HideInInspector] public int attribute;

        [HideInInspector] public ReinforceEffect effect;

        [HideInInspector] private Vector3 tLocalPos;

        /// <summary>
        /// With a thumbnail, the value moves it and the stored position is read back from its
        /// transform. Without one, the value is stored as given.
        /// </summary>
        public Vector3 thumbLocalPos 
        { 
            get { return tLocalPos; } 
            set
            {
                if(itemThumb != null)
                {
                    Utility.SetLocalXY(itemThumb.transform, value);
                    tLocalPos = itemThumb.transform.localPosition;
                }
                else
                {
                    tLocalPos = value;
                }
            } 
        }

        /// <summary>
        /// Registers a handler on the movie at mcBasePath plus thumbPath. The handler converts the
        /// movie's position to global LWF coordinates and stores it, with y negated, as
        /// thumbLocalPos, whose setter also moves itemThumb.
        /// </summary>
        public void InitThumb(LWFObjectEx layout)
        {
            LWFObjectEx lwf = layout;
            System.Action<LWF.Movie> handler = (m) =>
            {
                LWF.Point pos = m.parent.LocalToGlobal(new LWF.Point(m.x, m.y));
                thumbLocalPos = new Vector2(pos.x, -pos.y);
            };
            lwf.AddMovieEventHandler(mcBasePath + thumbPath, null, null, null, null, handler);
        }
    }
}
