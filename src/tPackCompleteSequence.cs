/*
 * Plays the pack completion effect as a state machine advanced in Update. Play starts it: a sound
 * plays and 100 coins appear scattered over a disc. Once none are busy, they all fly one after
 * another to the top panel's coin position with a second sound. When they have all finished,
 * IsFinished turns true, so callers poll IsFinished after Play.
 */
using UnityEngine;
using System;

public class tPackCompleteSequence : MonoBehaviour
{
    public tCoin m_coinPrefab;

    private enum eState
    {
        Idle,
        Play,
        WaitForCoins1,
        ShootCoinsUp,
        WaitForCoins2
    }

    /// <summary>
    /// Cleared by Play and set only when the second wait ends.
    /// </summary>
    private bool m_bFinished;
    private tState m_state = new tState();
    private tCoin[] m_coins;

    private static tPackCompleteSequence s_instance = null;

    public void Play()
    {
        m_bFinished = false;
        m_state.SetMain((int)eState.Play);
    }

    public bool IsFinished()
    {
        return m_bFinished;
    }

    public static tPackCompleteSequence Get()
    {
        return s_instance;
    }

    // Called when script loads before Start
    void Awake()
    {
        s_instance = this;
    }

    // Update is called once per frame
    void Update()
    {
        m_state.Update();

        switch ((eState)m_state.GetMain())
        {
            case eState.Idle:
                break;
            case eState.Play:
                tSound.Get().PlaySFX(tSound.eSfx.FinishPack, tSound.ePriority.Med);
                SpawnCoins();
                m_state.SetMain((int)eState.WaitForCoins1);
                break;
            case eState.WaitForCoins1:
                // Every coin must finish its appear animation before any is launched.
                bool bNoneBusy = true;
                for (int i=0; i<100; ++i)
                {
                    if(m_coins[i].IsBusy())
                    {
                        bNoneBusy = false;
                        break;
                    }
                }
                if(bNoneBusy)
                {
                    m_state.SetMain((int)eState.ShootCoinsUp);
                }
                break;
            case eState.ShootCoinsUp:
                // Launches are staggered 0.04 seconds apart, so the last of the 100 coins leaves
                // 3.96 seconds after the first.
                float shootDelay = 0.04f;
                for(int i=0; i<100; ++i)
                {
                    m_coins[i].ShootUp(tTopPanel.Get().GetCoinPosition(), i * shootDelay);
                }
                tSound.Get().PlaySFX(tSound.eSfx.FinishPack, tSound.ePriority.High);
                m_state.SetMain((int)eState.WaitForCoins2);
                break;
            case eState.WaitForCoins2:
                bool bNoneBusy2 = true;
                for (int i=0; i<100; ++i)
                {
                    if(m_coins[i].IsBusy())
                    {
                        bNoneBusy2 = false;
                        break;
                    }
                }
                if(bNoneBusy2)
                {
                    // Only the array reference is dropped here; the sequence then waits in Idle
                    // for the next Play.
                    m_coins = null;
                    m_bFinished = true;
                    m_state.SetMain((int)eState.Idle);
                }
                break;
        }
    }

    public void SpawnCoins()
    {
        m_coins = new tCoin[100];

        float maxRad = 5.0f;
        float timeOffset = 0.02f;

        for (int i=0; i<100; ++i)
        {
            // Taking the square root of a uniform r spreads the coins evenly over the disc's area
            // rather than bunching them at the centre. The disc has radius 5 in this object's
            // local space, at z = -1.
            float r = UnityEngine.Random.Range(0.0f, 1.0f);
            float a = UnityEngine.Random.Range(0.0f, 2.0f * Mathf.PI);

            float x = Mathf.Sqrt(r) * maxRad * Mathf.Sin(a);
            float y = Mathf.Sqrt(r) * maxRad * Mathf.Cos(a);

            tCoin coin = (tCoin)Instantiate(m_coinPrefab);
            coin.transform.parent = this.transform;
            Vector3 p = new Vector3(x, y, -1.0f);
            coin.transform.localPosition = p;
            coin.SetScale(1.0f);
            // Appearances are staggered 0.02 seconds apart, so the last coin starts 1.98 seconds
            // after the first.
            coin.Appear(i*timeOffset, false);

            m_coins[i] = coin;
        }
    }
}
