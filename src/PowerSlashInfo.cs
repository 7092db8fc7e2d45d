/*
 * Puts the localized Power Slash hint at a fixed HUD position and fades it out once the slash type
 * is no longer PowerSlash.
 */
using UnityEngine;
using System.Collections;

public class PowerSlashInfo : GameHudInfo {

    public void Init(GameController controller) {
        Init(I2.Loc.LocalizationManager.GetTermTranslation("TUTORIAL/POWER_SLASH"), controller, new Vector3(0f, 4.39f, 0f));
        StartCoroutine(_CheckSlashType());
    }

    /// <summary>
    /// Checks once per second and stops after the first Hide.
    /// </summary>
    private IEnumerator _CheckSlashType() {
        while (true) {
            yield return new WaitForSeconds(1f);
            if (gameController.slashType != SlashType.PowerSlash) {
                Hide();
                break;
            }
        }
    }
}
