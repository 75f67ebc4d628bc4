/*
 * Shows spells cast between players as particle effects in the scene. StartLocalMatch must run
 * first. It fills the player slots from the match, with the local player in slot 0 and remote
 * players after it. It also sets the flag that DrawSpellOnPlayer checks. DrawSpellOnPlayer finds
 * the origin and target slots by ID, picks targets and an effect prefab from the spell kind, plays
 * the origin's cast animation and fires one effect per target. In local debug mode, OnGUI buttons
 * start the match and cast test spells.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PlayerSpellCasterDrawer : MonoBehaviour
{
    /// <summary>
    /// Only turns on the per-frame "not started" log in Update.
    /// </summary>
    private bool debugOfLocalMatchStuff = false;

    private bool localMatchStarted = false;
    /// <summary>
    /// Set in Awake; if several drawers exist, the last one to wake is kept.
    /// </summary>
    public static PlayerSpellCasterDrawer instance;

    public LocalPlayerRepr myRepr;


    /// <summary>
    /// After StartLocalMatch, slot 0 holds the local player and later slots hold remote players in
    /// enumeration order; spells look slots up by localID.
    /// </summary>
    public List<LocalPlayerRepr> playerSlots = new List<LocalPlayerRepr>();

    public GameObject directDamageSpellEffect;
    public GameObject globalDamageSpellEffect;
    public GameObject healingCastSpellEffect;
    public GameObject healingPlayerEffect;

    /// <summary>
    /// Skips filling slots from Match and shows the OnGUI test buttons.
    /// </summary>
    public bool localDebugMode = false;
    /// <summary>
    /// Gates DrawSpellOnPlayer; it is set only at the end of StartLocalMatch.
    /// </summary>
    private bool isEnabled = false;
    private void Awake()
    {
        instance = this;
    }
    // Start is called before the first frame update
    public void Start()
    {
        // Slots stay hidden until StartLocalMatch activates the ones it fills.
        foreach (LocalPlayerRepr p in playerSlots)
        {
            p.gameObject.SetActive(false);
        }
    }

    // Update is called once per frame
    public void Update()
    {
        if (!localMatchStarted && debugOfLocalMatchStuff)
        {
            Debug.Log("Local Match has not started yet");
        }

    }

    public void StartLocalMatch()
    {
        localMatchStarted = true;

        // In debug mode the slots keep the localIDs set in the scene.
        if (!localDebugMode)
        {
            PlayerData p = Match.instance.m_LocalPlayer;


            IEnumerable<PlayerData> remotePlayers = Match.instance.GetAllRemotePlayers(p);

            myRepr.owner = p;
            myRepr.enabled = true;

            Debug.Log("" + myRepr + " ||  " + p);
            int spotNumber = 0;

            // When there are no remote players, no slot is activated and myRepr.localID is left as
            // it was.
            if (remotePlayers != null)
            {

                myRepr.localID = p.m_ID;

                playerSlots[spotNumber].gameObject.SetActive(true);
                // healthBarSlot is one less than the slot index, so slot 0 gets -1 and slot 1 gets
                // 0.
                playerSlots[spotNumber].healthBarSlot = spotNumber - 1;
                playerSlots[spotNumber].enabled = true;
                playerSlots[spotNumber].owner = p;
                playerSlots[spotNumber].localID = p.m_ID;


                foreach (PlayerData player in remotePlayers)
                {
                    // Incrementing before use puts the first remote player in slot 1; three remote
                    // players end at spotNumber 3 and need four slots.
                    spotNumber++;

                    playerSlots[spotNumber].gameObject.SetActive(true);
                    playerSlots[spotNumber].healthBarSlot = spotNumber - 1;
                    playerSlots[spotNumber].enabled = true;
                    playerSlots[spotNumber].owner = player;
                    playerSlots[spotNumber].localID = player.m_ID;
                }
            }
            // spotNumber here equals the number of remote players placed.
            Debug.Log("Starting game with  : " + spotNumber + " players op = " + (remotePlayers == null ? 0 : remotePlayers.ToList().Count));

        }

        // Set in debug mode too, so the test buttons can draw spells.
        isEnabled = true;
    }

    /// <summary>
    /// Maps a spell kind to target slots and a prefab, plays the cast animation on the origin and
    /// spawns one effect per target, flying from origin to target.
    /// </summary>
    public void DrawSpellOnPlayer(ClientComandEnum spell, int originNetID, int targetNetID)
    {

        if (!isEnabled)
        {
            Debug.LogWarning("Trying to draw effect before calling Game.BeginGame() has no effect \n " +
                "please start match before trying to cast spells");
            return;
        }

        // Find gives null when no slot has the ID; origin must match a slot because it is used
        // below without a check.
        LocalPlayerRepr origin = playerSlots.Find(p => p.localID == originNetID);
        LocalPlayerRepr target = playerSlots.Find(p => p.localID == targetNetID);

        List<LocalPlayerRepr> targets = new List<LocalPlayerRepr>();

        // For a kind not listed in the switch, targets stay empty and only the cast animation
        // plays.
        GameObject effect = directDamageSpellEffect;
        switch (spell)
        {
            case ClientComandEnum.DoDamageAllOpponents:
                // Every slot in the list whose localID differs from originNetID.
                targets = playerSlots.
                 Where(p => p.localID != originNetID).
                 ToList();

                effect = globalDamageSpellEffect;
                break;
            case ClientComandEnum.DoOpponentDamage:


                targets.Add(target);
                effect = directDamageSpellEffect;
                break;
            // The caller picks the random target, so this case draws the same way as a direct hit.
            case ClientComandEnum.DoRandomOpponentDamage:


                targets.Add(target);
                effect = directDamageSpellEffect;
                break;
            case ClientComandEnum.HealMyself:

                targets.Add(origin);
                effect = healingPlayerEffect;
                break;
            case ClientComandEnum.HealOpponent:

                targets.Add(target);
                effect = healingCastSpellEffect;
                break;
            case ClientComandEnum.HealRandomOpponent:

                targets.Add(target);
                effect = healingCastSpellEffect;
                break;
            case ClientComandEnum.TakeDamage:

                // Taking damage shows the effect on the caster's own slot.
                targets.Add(origin);
                effect = directDamageSpellEffect;
                break;
            default:
                break;
        }
        // Plays once per call, even when no target is found.
        origin.StartCoroutine(origin.ShowStartCastAnim());

        foreach (LocalPlayerRepr repr in targets)
        {
            // A random spell cast with no opponent left has no target slot.
            if (repr == null) continue;
            // The prefab must carry a SpellEffectRepresentation; each instance removes itself
            // after it finishes.
            SpellEffectRepresentation targetEffect = Instantiate(effect).GetComponent<SpellEffectRepresentation>();

            // The positions are passed as Vector2, so their z values are dropped.
            targetEffect.FireAtTarget(origin.transform.position, repr.transform.position);
        }

    }

    void OnGUI()
    {
        if (localDebugMode)
        {
            if (GUILayout.Button("StartLocalMatch"))
            {
                StartLocalMatch();
            }


            if (GUILayout.Button(" Spew Blood "))
            {
                // Random.Range with int bounds excludes the maximum, so with four slots it picks
                // 1, 2 or 3 and never the local slot 0.
                LocalPlayerRepr _target = playerSlots[UnityEngine.Random.Range(1, playerSlots.Count)];
                DrawSpellOnPlayer(ClientComandEnum.DoOpponentDamage,
                  myRepr.localID, _target.localID);
            }
            if (GUILayout.Button(" Shot Damage on all  "))
            {
                // The target ID 0 is not used by the all-opponents case.
                DrawSpellOnPlayer(ClientComandEnum.DoDamageAllOpponents,
                 myRepr.localID, 0);
            }

            if (GUILayout.Button(" Heal Me  "))
            {
                // HealMyself targets the origin, so the 0 target is not used.
                DrawSpellOnPlayer(ClientComandEnum.HealMyself,
                 myRepr.localID, 0);
            }
            if (GUILayout.Button(" Heal Somebody  "))
            {
                LocalPlayerRepr _target = playerSlots[UnityEngine.Random.Range(1, playerSlots.Count)];
                DrawSpellOnPlayer(ClientComandEnum.HealRandomOpponent,
                   myRepr.localID, _target.localID);
            }
        }

    }

}
