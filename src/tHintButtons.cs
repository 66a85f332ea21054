/*
 * Drives a row of hint button animators and a separate pair-button hint icon, both advanced once
 * per frame from Update. AnimOn, AnimOff and the idle pop are timed sequences held in a tState.
 * Each one steps through sub-states, fires one animator trigger every 0.2 seconds across the first
 * three animators, and then returns to Idle; Busy reports whether a sequence is still running. The
 * pair icon runs its own integer state machine, which FlagTileSelected restarts: deselecting shows
 * the icon steadily, and selecting makes it blink with a hint sound after a two-second wait. Get
 * returns the instance set in Awake.
 */
using UnityEngine;

public class tHintButtons : MonoBehaviour
{
    private enum eState
    {
        Idle,
        AnimOn,
        AnimOff,
        PopButtons,
    }

    /// <summary>
    /// The main state is an eState value, the sub-state counts steps within AnimOn, AnimOff and
    /// PopButtons, and the state timer spaces out the triggers.
    /// </summary>
    private tState m_state = new tState();
    /// <summary>
    /// Which animator receives the next trigger; each sequence resets it to 0 and moves on once it
    /// reaches 3.
    /// </summary>
    private int m_count;

    public Animator[] m_animators;
    private static tHintButtons s_instance = null;


    public bool Busy()
    {
        // True from the moment AnimOn, AnimOff or an idle pop begins until that sequence's final
        // step sets Idle again.
        return (m_state.GetMain() != (int)eState.Idle);
    }

    public void AnimOn()
    {
        m_state.SetMain((int)eState.AnimOn);
    }

    public void AnimOff()
    {
        m_state.SetMain((int)eState.AnimOff);
    }

    /// <summary>
    /// Only read in Idle: while it is true and the buttons are on screen, the pop sequence starts
    /// once the state timer passes 3 seconds.
    /// </summary>
    bool m_bPopButtons;

    public void PopButtons(bool bPop)
    {
        m_bPopButtons = bPop;
    }

    /// <summary>
    /// Set at the end of AnimOn and cleared at the end of AnimOff; the idle pop only runs while it
    /// is true, so buttons that are off screen never pop.
    /// </summary>
    bool m_bAreOnScreen;

    public static tHintButtons Get()
    {
        return s_instance;
    }

    // Called when script loads before Start
    void Awake()
    {
        // The last instance to wake becomes the one Get returns.
        s_instance = this;
    }

    // Use this for initialization
    void Start ()
    {
        m_bAreOnScreen = false;
	}

    public GameObject m_pairButtonIcon;
    /// <summary>
    /// 0 shows the icon, 1 holds it, 2 starts a two-second wait, and 3 and 4 alternate every 0.1
    /// seconds between hiding and showing it. The field starts at 0, so the first Update shows the
    /// icon.
    /// </summary>
    int m_pairButtonState;
    float m_pairButtonTimer;

    // Update is called once per frame
    void Update()
    {
        int numButtons = m_animators.Length;

        m_state.Update();

        switch ((eState)m_state.GetMain())
        {
            case eState.Idle:
                if (m_bPopButtons && (m_bAreOnScreen == true))
                {
                    if (m_state.GetTime() > 3.0f)
                    {
                        m_state.SetMain((int)eState.PopButtons);
                    }
                }
                break;

            case eState.AnimOn:
                switch (m_state.GetSub())
                {
                    // Sub-state 0 runs for one frame: it rewinds the counter and puts the pair
                    // icon back to its steady shown state before the staggered triggers begin.
                    case 0:
                        m_count = 0;
                        FlagTileSelected(false);
                        m_state.IncSub();
                        break;
                    case 1:
                        // Each trigger resets the timer, so the triggers fire more than 0.2
                        // seconds apart; the third trigger advances to sub-state 2.
                        if (m_state.GetTime() > 0.2f)
                        {
                            SetAnimTrigger(m_count, "AnimOn");
                            m_state.SetTime(0);
                            m_count++;
                            if (m_count >= 3)
                            {
                                m_state.IncSub();
                            }
                        }
                        break;
                    case 2:
                        // Marking the buttons as on screen only after all three triggers is what
                        // later allows the idle pop to start.
                        m_bAreOnScreen = true;
                        m_state.SetMain((int)eState.Idle);
                        break;
                }
                break;
            case eState.AnimOff:
                switch (m_state.GetSub())
                {
                    case 0:
                        m_count = 0;
                        FlagTileSelected(false);
                        m_state.IncSub();
                        break;
                    case 1:
                        if (m_state.GetTime() > 0.2f)
                        {
                            SetAnimTrigger(m_count, "AnimOff");
                            m_state.SetTime(0);
                            m_count++;
                            if (m_count >= 3)
                            {
                                m_state.IncSub();
                            }
                        }
                        break;
                    case 2:
                        // Once this is cleared, Idle starts no more pops until AnimOn runs again.
                        m_bAreOnScreen = false;
                        m_state.SetMain((int)eState.Idle);
                        break;
                }
                break;
            case eState.PopButtons:
                switch (m_state.GetSub())
                {
                    case 0:
                        // Unlike AnimOn and AnimOff, the pop leaves the pair icon state untouched.
                        m_count = 0;
                        m_state.IncSub();
                        break;
                    case 1:
                        if (m_state.GetTime() > 0.2f)
                        {
                            SetAnimTrigger(m_count, "Pop");
                            m_state.SetTime(0);
                            m_count++;
                            if (m_count >= 3)
                            {
                                m_state.IncSub();
                            }
                        }
                        break;
                    case 2:
                        m_state.SetMain((int)eState.Idle);
                        break;
                }
                break;
        }

        // pair button hint
        switch (m_pairButtonState)
        {
            // Shows the icon and parks in state 1, where nothing changes until FlagTileSelected
            // sets another state.
            case 0:
                m_pairButtonIcon.SetActive(true);
                m_pairButtonState++;
                break;
            case 1:
                break;
            case 2:
                // Two-second delay before the blinking begins.
                m_pairButtonTimer = 2.0f;
                m_pairButtonState++;
                break;
            case 3:
                // The frame delta from tGameTime counts the timer down; reaching zero hides the
                // icon and arms a 0.1-second timer for state 4.
                m_pairButtonTimer -= tGameTime.Get().Delta();
                if (m_pairButtonTimer <= 0.0f)
                {
                    m_pairButtonIcon.SetActive(false);
                    m_pairButtonTimer = 0.1f;
                    m_pairButtonState++;
                }
                break;
            case 4:
                m_pairButtonTimer -= tGameTime.Get().Delta();
                if (m_pairButtonTimer <= 0.0f)
                {
                    // Each time the icon reappears the hint sound plays and the state steps back
                    // to 3. The hide/show cycle therefore repeats every 0.2 seconds until
                    // FlagTileSelected changes the state.
                    tSound.Get().PlaySFX(tSound.eSfx.MakeMoveHint, tSound.ePriority.Med);
                    m_pairButtonIcon.SetActive(true);
                    m_pairButtonTimer = 0.1f;
                    m_pairButtonState--;
                }
                break;
        }
    }

    /// <summary>
    /// Clears all three triggers before setting the new one, so a trigger the animator has not yet
    /// consumed cannot fire after the one requested here. button must be a valid index into
    /// m_animators.
    /// </summary>
    void SetAnimTrigger(int button, string trigger)
    {
        m_animators[button].ResetTrigger("AnimOn");
        m_animators[button].ResetTrigger("AnimOff");
        m_animators[button].ResetTrigger("Pop");
        m_animators[button].SetTrigger(trigger);
    }

    /// <summary>
    /// true sets state 2, which starts the two-second wait followed by blinking; false sets state
    /// 0, which shows the icon steadily on the next frame.
    /// </summary>
    public void FlagTileSelected(bool bSelected)
    {
        // Before the tutorial's NoMoreMoves stage the pair icon state is left alone.
        if (tPlayerGame.Get().GetTutorialStage() >= (int)tTutorial.eStage.NoMoreMoves)
        {
            m_pairButtonState = bSelected ? 2 : 0;
        }
    }
}
