/*
 * Shows and hides a pause dialog over a shared background. NoDialogs is static, so it counts open
 * dialogs across every instance, and DismissDialog hides the background only when that count falls
 * to zero. The dialog itself leaves through its "exit" animation trigger.
 */
using UnityEngine;

public class PauseDialog : MonoBehaviour
{
    [SerializeField] GameObject dialogBg;
    [SerializeField] GameController gameController;
    Animator anim;
    public static int NoDialogs = 0;

    void Awake()
    {
        anim = GetComponent<Animator>();
    }

    void Update()
    {

    }

    public void ShowDialog()
    {
        NoDialogs++;
        dialogBg.SetActive(true);
        gameObject.SetActive(true);
    }

    public void DismissDialog()
    {
        if ((--NoDialogs) <= 0)
            dialogBg.SetActive(false);
        anim.SetTrigger("exit");
    }

    public void LoadMenu()
    {
        anim.SetTrigger("exit");
        gameController.ShowGameOverDialog(false, true);
    }

    public void ExitApp()
    {
        DismissDialog();
        Application.Quit();
    }
}
