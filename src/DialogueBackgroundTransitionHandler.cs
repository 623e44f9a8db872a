using UnityEngine;
using UnityEngine.UI;

public class DialogueBackgroundTransitionHandler : MonoBehaviour 
{
    // View is the image in view
    // Waiting is the image hidden behind / that will be transitioned too. It gets transferred and setted to null after ending
    // ForeAnim is an extra thing that should happen before the FadeOut.
    public Image inView;
    public Image waiting;
    public Animator foreAnim; 

    public enum TransitionType
    {
        Crossfade,
        FadeOut,
        Cut,
        FadeIn
    };

    // Path to Backgrounds.
    private string backgroundPath = "Sprites/GUI/DialogueBox/Backgrounds/";
    private string startingBackground = string.Empty;

    private bool inTransition = false;

    public void Initialize(string inBg)
    {
        startingBackground = inBg;

        anim = GetComponent<Animator>();
    }

    private Image blackBg;

    void Start()
    {
    }

    private Sprite newBgSprite;
    private Animator anim;

    public void CreateBackgroundTransition(string inSprite, TransitionType type, string length )
    {		
        inTransition = true;

        // An empty name falls back to the background given to Initialize.
        if (inSprite == string.Empty)
            inSprite = startingBackground;


        // If loading returns null, waiting keeps its old sprite, but a Cut still assigns null to
        // inView.
        newBgSprite = Tools.LoadSprite(inSprite, backgroundPath, DialogueHandler.instance.loadedSprites);

        // Put backgroun in waiting.
        if (newBgSprite != null)
            waiting.sprite = newBgSprite;

        // Do the animation
        if (type == TransitionType.Crossfade)
        {
            // The animation state name is built from the type and length, so "Crossfade" plus
            // length must match a state on this Animator.
            anim.Play("Crossfade" + length);
        }
        else if (type == TransitionType.FadeOut)
        {
            anim.Play("FadeOut" + length);

            // The foreground fade only plays with the long fade-out, and only if foreAnim is set.
            if (foreAnim != null && length == "long")
                foreAnim.Play("ForegroundFade");

        }
        else if (type == TransitionType.Cut)
        {
        	inView.sprite = newBgSprite;
        	inTransition = false;
        }	
        else if (type == TransitionType.FadeIn)
        {
            anim.Play("FadeIn");
        }
        
        // This resizes inView before a crossfade or fade has swapped its sprite, so those size to
        // the old image.
        inView.SetNativeSize();
    }

    // Put background into view and don't transition
    public void SnapInBackground(string inSprite)
    {
        if (inSprite == string.Empty)
            inSprite = startingBackground;            

        newBgSprite = Tools.LoadSprite(inSprite, backgroundPath, DialogueHandler.instance.loadedSprites);

        inView.sprite = newBgSprite;
        inView.SetNativeSize();

        anim.Play("Idle");        
    }

    // This gets called on transition end.
    public void TransitionEnded()
    {
        if (inView != null && waiting != null)
        {           
            // The waiting image is promoted to view and cleared, ready for the next transition.
            inView.sprite = waiting.sprite;
            waiting.sprite = null;
        }
        
        inTransition = false;
        // The dialogue box is told after inTransition is cleared, so it sees the transition as
        // finished.
        DialogueHandler.instance.GetActiveDialogueBox().TryEndAnimWait();
    }

    public bool GetInTransition()
    {
        return inTransition;
    }

}
