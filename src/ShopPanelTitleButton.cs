using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// The shop's title tab and its exit button: a press opens or closes the shop. The tutorial
/// disables these while a hand-hold section runs, and a ShopTitlePress step ends on a press.
/// </summary>
public class ShopPanelTitleButton : MonoBehaviour, IPointerClickHandler
{
    public UIHandler uiHandler;

    public void OnPointerClick(PointerEventData eventData)
    {
        AudioManager.instance.PlayUISound((int)AudioManager.UISound.Click);
        uiHandler.ToggleShopPanel();

        TutorialHandler tutorial = TutorialHandler.instance;
        if (tutorial != null && tutorial.InTutorial && tutorial.CurrentSection.CurrentStep.WaitFor == TutorialStep.WaitForType.ShopTitlePress)
        {
            tutorial.CurrentSection.CurrentStep.WaitCompleted();
        }
    }
}
