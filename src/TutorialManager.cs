/*
 * Runs a step-by-step menu tutorial. Each phase turns on a black overlay and its
 * phaseSpecificTransforms entry, and most phases move one target button under this object as the
 * last sibling so it draws above the overlay, after saving its old sibling index. The matching end
 * method hides both, returns the button to a fixed parent at that index, and restores raycast or
 * interactable flags. EndCurrentPhase steps through the tutorialPhases and endPhases delegate
 * arrays by currentPhase. PhaseOne must run first, because it alone sets inTutorial and resets
 * currentPhase.
 */
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;

public class TutorialManager : SerializedMonoBehaviour
{
    [SerializeField] private Transform blackScreenTransform;      
    [SerializeField] private Transform[] phaseSpecificTransforms;
    [SerializeField] private Transform knightSelectScreenButtonTransform;
    [SerializeField] private Transform weaponSelectScreenButtonTransform;
    [SerializeField] private Transform swordButton;
    [SerializeField] private Transform weaponToBuyButton;
    [SerializeField] private Transform playButton;
    [SerializeField] private Transform buyButton;
    [SerializeField] private Transform returnButton;
    [SerializeField] private Transform inspectButton;
    [SerializeField] private Transform menuScreenTransform;
    [SerializeField] private Transform weaponScreenTransform;
    [SerializeField] private Transform weaponPurchaseGridTransform;
    [SerializeField] private Transform muteButton;
    [SerializeField] private Transform adButton;
    [SerializeField] private Transform bugReportButton;

    public bool inTutorial;

    /// <summary>
    /// endPhases[i] must close what tutorialPhases[i] opened, because EndCurrentPhase calls
    /// endPhases[currentPhase] and then tutorialPhases[currentPhase + 1].
    /// </summary>
    public System.Action[] tutorialPhases;
    public System.Action[] endPhases;
    /// <summary>
    /// Also indexes phaseSpecificTransforms, so each phase shows and hides the entry at its own
    /// index.
    /// </summary>
    public int currentPhase;

    /// <summary>
    /// Every phase shares this one saved index, so a phase's end must run before the next phase
    /// lifts another button, or the first position is lost.
    /// </summary>
    private int weaponSiblingIndex;

    public bool IsPhase(int phase) => currentPhase == phase;
    public bool IsNotPhase(int phase) => currentPhase != phase;
    
    public void PhaseOne()
    {
        // Resetting to 0 makes the delegate sequence start from its first entry.
        currentPhase=0; 
        inTutorial = true;
        blackScreenTransform.gameObject.SetActive(true);
        phaseSpecificTransforms[currentPhase].gameObject.SetActive(true);
    }
    public void EndPhaseOne()
    {
        blackScreenTransform.gameObject.SetActive(false);
        phaseSpecificTransforms[currentPhase].gameObject.SetActive(false);
    }
    public void PhaseTwo()
    {
        blackScreenTransform.gameObject.SetActive(true);
        // Instead of lifting a button, this moves the tutorial object itself one place earlier,
        // for example from index 5 to 4, so the next sibling draws over it; EndPhaseTwo adds the
        // one back.
        transform.SetSiblingIndex(transform.GetSiblingIndex()-1);
        phaseSpecificTransforms[currentPhase].gameObject.SetActive(true);
    }
    public void EndPhaseTwo()
    {
        blackScreenTransform.gameObject.SetActive(false);
        transform.SetSiblingIndex(transform.GetSiblingIndex()+1);
        phaseSpecificTransforms[currentPhase].gameObject.SetActive(false);
    }
    public void PhaseThree()
    {
        blackScreenTransform.gameObject.SetActive(true);
        // The index is read before SetParent changes it, so EndPhaseThree can put the button back
        // in the same place.
        weaponSiblingIndex = weaponSelectScreenButtonTransform.GetSiblingIndex();
        // SetParent with one argument keeps the world position, so the button stays put on screen
        // while drawing above the overlay.
        weaponSelectScreenButtonTransform.SetParent(transform);
        weaponSelectScreenButtonTransform.SetAsLastSibling();
        phaseSpecificTransforms[currentPhase].gameObject.SetActive(true);
    }
    public void EndPhaseThree()
    {
        blackScreenTransform.gameObject.SetActive(false);
        weaponSelectScreenButtonTransform.SetParent(menuScreenTransform);
        weaponSelectScreenButtonTransform.SetSiblingIndex(weaponSiblingIndex);
        phaseSpecificTransforms[currentPhase].gameObject.SetActive(false);
    }
    public void PhaseFour()
    {
        blackScreenTransform.gameObject.SetActive(true);
        weaponSiblingIndex = swordButton.GetSiblingIndex();
        swordButton.SetParent(transform);
        swordButton.SetAsLastSibling();
        phaseSpecificTransforms[currentPhase].gameObject.SetActive(true);
    }
    public void EndPhaseFour()
    {
        blackScreenTransform.gameObject.SetActive(false);
        // The button always goes back to weaponPurchaseGridTransform, because each end method uses
        // a fixed parent.
        swordButton.SetParent(weaponPurchaseGridTransform);
        swordButton.SetSiblingIndex(weaponSiblingIndex);
        phaseSpecificTransforms[currentPhase].gameObject.SetActive(false);
    }
    public void PhaseFive()
    {
        blackScreenTransform.gameObject.SetActive(true);
        weaponSiblingIndex = weaponToBuyButton.GetSiblingIndex();
        weaponToBuyButton.SetParent(transform);
        weaponToBuyButton.SetAsLastSibling();
        phaseSpecificTransforms[currentPhase].gameObject.SetActive(true);
    }
    public void EndPhaseFive()
    {
        blackScreenTransform.gameObject.SetActive(false);
        weaponToBuyButton.SetParent(weaponPurchaseGridTransform);
        weaponToBuyButton.SetSiblingIndex(weaponSiblingIndex);
        phaseSpecificTransforms[currentPhase].gameObject.SetActive(false);
    }
    public void PhaseSix()
    {
        blackScreenTransform.gameObject.SetActive(true);
        weaponSiblingIndex = buyButton.GetSiblingIndex();
        buyButton.SetParent(transform);
        buyButton.SetAsLastSibling();
        phaseSpecificTransforms[currentPhase].gameObject.SetActive(true);
    }
    public void EndPhaseSix()
    {
        blackScreenTransform.gameObject.SetActive(false);
        buyButton.SetParent(weaponScreenTransform);
        buyButton.SetSiblingIndex(weaponSiblingIndex);
        phaseSpecificTransforms[currentPhase].gameObject.SetActive(false);
    }
    public void PhaseSeven()
    {
        // Outside the tutorial this call leaves the screen unchanged.
        if(!inTutorial) return;
        blackScreenTransform.gameObject.SetActive(true);
        weaponSiblingIndex = inspectButton.GetSiblingIndex();
        inspectButton.SetParent(transform);
        inspectButton.SetAsLastSibling();
        // With raycastTarget off, the lifted button is shown but cannot catch clicks until
        // EndPhaseSeven turns it back on.
        inspectButton.GetComponent<Image>().raycastTarget = false;
        phaseSpecificTransforms[currentPhase].gameObject.SetActive(true);
    }
    public void EndPhaseSeven()
    {
        blackScreenTransform.gameObject.SetActive(false);
        inspectButton.GetComponent<Image>().raycastTarget = true;
        inspectButton.SetParent(weaponScreenTransform);
        inspectButton.SetSiblingIndex(weaponSiblingIndex);
        phaseSpecificTransforms[currentPhase].gameObject.SetActive(false);
    }
    public void PhaseEight()
    {
        blackScreenTransform.gameObject.SetActive(true);
        weaponSiblingIndex = returnButton.GetSiblingIndex();
        returnButton.SetParent(transform);
        returnButton.SetAsLastSibling();
        phaseSpecificTransforms[currentPhase].gameObject.SetActive(true);
    }
    public void EndPhaseEight()
    {
        blackScreenTransform.gameObject.SetActive(false);
        returnButton.SetParent(weaponScreenTransform);
        returnButton.SetSiblingIndex(weaponSiblingIndex);
        phaseSpecificTransforms[currentPhase].gameObject.SetActive(false);
    }
    public void PhaseNine()
    {
        /// OPEN KNIGHTS MENU
        blackScreenTransform.gameObject.SetActive(true);

        // Forcing 8 makes this phase use phaseSpecificTransforms[8], and later increments continue
        // from 9, whatever the counter was.
        currentPhase=8;

        weaponSiblingIndex = knightSelectScreenButtonTransform.GetSiblingIndex();

        // The knight button stays visible but cannot be clicked during this step; EndPhaseNine
        // makes it clickable again.
        knightSelectScreenButtonTransform.GetComponent<Button>().interactable = false;
        knightSelectScreenButtonTransform.SetParent(transform);
        knightSelectScreenButtonTransform.SetAsLastSibling();

        phaseSpecificTransforms[currentPhase].gameObject.SetActive(true);
    }
    public void EndPhaseNine()
    {
        blackScreenTransform.gameObject.SetActive(false);

        knightSelectScreenButtonTransform.GetComponent<Button>().interactable = true;

        knightSelectScreenButtonTransform.SetParent(menuScreenTransform);
        knightSelectScreenButtonTransform.SetSiblingIndex(weaponSiblingIndex);

        phaseSpecificTransforms[currentPhase].gameObject.SetActive(false);
    }
    public void PhaseTen()
    {
        /// PRESS MUTE 
        blackScreenTransform.gameObject.SetActive(true);

        muteButton.GetComponent<Image>().raycastTarget = false;

        weaponSiblingIndex = muteButton.GetSiblingIndex();

        muteButton.SetParent(transform);
        muteButton.SetAsLastSibling();

        phaseSpecificTransforms[currentPhase].gameObject.SetActive(true);
    }
    public void EndPhaseTen()
    {
        blackScreenTransform.gameObject.SetActive(false);

        muteButton.GetComponent<Image>().raycastTarget = true;

        muteButton.SetParent(menuScreenTransform);
        muteButton.SetSiblingIndex(weaponSiblingIndex);

        phaseSpecificTransforms[currentPhase].gameObject.SetActive(false);
    }
    public void PhaseEleven()
    {
        /// PRESS AD
        if(!inTutorial) return;
        blackScreenTransform.gameObject.SetActive(true);

        adButton.GetComponent<Image>().raycastTarget = false;

        weaponSiblingIndex = adButton.GetSiblingIndex();

        adButton.SetParent(transform);
        adButton.SetAsLastSibling();

        phaseSpecificTransforms[currentPhase].gameObject.SetActive(true);
    }
    public void EndPhaseEleven()
    {
        // Outside the tutorial this end step is skipped, and the ad button stays wherever it is.
        if(!inTutorial) return;
        blackScreenTransform.gameObject.SetActive(false);

        adButton.GetComponent<Image>().raycastTarget = true;

        adButton.SetParent(menuScreenTransform);
        adButton.SetSiblingIndex(weaponSiblingIndex);

        phaseSpecificTransforms[currentPhase].gameObject.SetActive(false);
    }
    public void PhaseTwelve()
    {
        /// PRESS BUG REPORTING BUTTON
        blackScreenTransform.gameObject.SetActive(true);

        bugReportButton.GetComponent<Image>().raycastTarget = false;

        weaponSiblingIndex = bugReportButton.GetSiblingIndex();

        bugReportButton.SetParent(transform);
        bugReportButton.SetAsLastSibling();

        phaseSpecificTransforms[currentPhase].gameObject.SetActive(true);
    }
    public void EndPhaseTwelve()
    {
        blackScreenTransform.gameObject.SetActive(false);

        bugReportButton.GetComponent<Image>().raycastTarget = true;

        bugReportButton.SetParent(menuScreenTransform);
        bugReportButton.SetSiblingIndex(weaponSiblingIndex);

        phaseSpecificTransforms[currentPhase].gameObject.SetActive(false);
    }
    public void PhaseThirteen()
    {
        /// PRESS PLAY
        blackScreenTransform.gameObject.SetActive(true);

        playButton.GetComponent<Image>().raycastTarget = false;

        weaponSiblingIndex = playButton.GetSiblingIndex();

        playButton.SetParent(transform);
        playButton.SetAsLastSibling();

        phaseSpecificTransforms[currentPhase].gameObject.SetActive(true);

    }
    public void EndPhaseThirteen()
    {
        blackScreenTransform.gameObject.SetActive(false);

        // After this, EndCurrentPhase still increments and starts the next entry if one exists,
        // but later EndCurrentPhase calls return early.
        inTutorial = false;

        playButton.GetComponent<Image>().raycastTarget = true;

        playButton.SetParent(menuScreenTransform);
        playButton.SetSiblingIndex(weaponSiblingIndex);

        phaseSpecificTransforms[currentPhase].gameObject.SetActive(false);
    }

    public void TutorialShortcut()
    {
        if(!inTutorial) return;
        // EndPhaseSeven runs before currentPhase becomes 6, so it hides the
        // phaseSpecificTransforms entry at whatever index was current.
        EndPhaseSeven();
        currentPhase = 6;
    }

    public void EndTutorialShortcut()
    {
        if(!inTutorial) return;
        // Forcing 6 makes EndCurrentPhase run endPhases[6] and then start tutorialPhases[7],
        // whatever phase was active.
        currentPhase = 6;
        EndCurrentPhase();
    }

    public void EndCurrentPhase()
    {
        if(!inTutorial) return;
        // The end delegate runs before the increment, so it still sees the index of the phase it
        // closes.
        endPhases[currentPhase]();
        currentPhase++;

        // For example, with 13 phases, ending index 12 makes currentPhase 13, which clears
        // inTutorial and resets to 0 instead of indexing past the array.
        if(currentPhase>=tutorialPhases.Length)
        {
            inTutorial=false;
            currentPhase=0;
        }
        else
            tutorialPhases[currentPhase]();
    }
}
