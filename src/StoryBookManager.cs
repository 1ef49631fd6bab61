/*
 * Shows paged story text on a fading canvas, either a random unplayed book or the ending book,
 * which leads to game over. Static entry points forward to the singleton, which picks a book,
 * blocks game inputs and turns on its own Update to read the page and skip actions. Each page
 * fades its text in through DoFade, and the last page or a skip starts the hide path. The
 * finishing of DoFade's coroutines drives the rest: a root fade-out resets all state and disables
 * the component, while a text fade-out on the ending book starts game over.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UI;
using UnityEngine;
using UnityEngine.InputSystem;

public class StoryBookManager : ProtectedSingletonBehavior<StoryBookManager>
{
    public bool ShowInEditor;

    public CanvasGroup RootCanvasGroup;
    public CanvasGroup TextCanvasGroup;
    public GameObject CanvasRoot;
    public GameObject ContinueButtonPrompt;
    public GameObject SkipButtonPrompt;
    public TextMeshProUGUI StoryText;

    public InputActionReference NextPageInputActionReference;
    public InputActionReference SkipInputActionReference;

    public StoryBook IntroStoryBook;
    public StoryBook EndGameStoryBook;
    public StoryBook EndDemoStoryBook;
    public StoryBook SecretEndStoryBook;
    public StoryBook[] RandomStoryBooks;

    /// <summary>
    /// Null while no book is shown. The ending path sets it to EndGameStoryBook before showing,
    /// which is how DoShowStoryBook and HideStoryBook tell the ending apart.
    /// </summary>
    private StoryBook currentStoryBook;

    /// <summary>
    /// Index of the page on screen. -1 means none, so the first GoToNextPage shows page 0.
    /// </summary>
    private int currentStoryIndex = -1;

    /// <summary>
    /// Set when a hide starts and cleared only by the root fade-out. Update ignores all input while
    /// it is set.
    /// </summary>
    private bool isHidingRoot;
    /// <summary>
    /// True while a page fades in. It blocks page turns and hides the continue prompt.
    /// </summary>
    private bool isFadingText;
    /// <summary>
    /// Hides the continue prompt during the ending's root fade-in. After the ending is hidden, it
    /// marks that the text fade-out should end the game.
    /// </summary>
    private bool fadingEndSequence;
    private const float FadeTime = 1f;

    /// <summary>
    /// Static, so books already shown are not picked again for as long as the app runs, even by a
    /// new instance of this component.
    /// </summary>
    private static HashSet<StoryBook> playedStoryBooks = new HashSet<StoryBook>();

    private void OnEnable()
    {
        isHidingRoot = false;
        isFadingText = false;
    }

    private void OnDisable()
    {
        StopAllCoroutines();
        StoryText.text = string.Empty;
    }

    private void Update()
    {
        if (isHidingRoot) return;

        // A skip wins over a page turn in the same frame.
        if (SkipInputActionReference.action.triggered)
            HideStoryBook();
        else
        {
            ContinueButtonPrompt.SetActive(!isFadingText && !fadingEndSequence);
            SkipButtonPrompt.SetActive(true);
            if (NextPageInputActionReference.action.triggered)
                GoToNextPage();
        }
    }
    public static void ShowStoryBook()
    {
        if(ProtectedSingletonBehavior<StoryBookManager>.Instance)
            ProtectedSingletonBehavior<StoryBookManager>.Instance.DoShowStoryBook();
    }

    private void DoShowStoryBook()
    {
        // Keeps the ending book if one was set. Otherwise it picks uniformly among random books
        // not yet played, or returns null when none remain. For example, with 3 books of which 2
        // are played, the third is chosen.
        StoryBook GetStoryBook()
        { 
            if (currentStoryBook == EndGameStoryBook)
            { return EndGameStoryBook; }
            
            if (RandomStoryBooks.Length < 1) return null;
            List<StoryBook> validStoryBooks = new List<StoryBook>();
            foreach (var book in RandomStoryBooks)
            {
                if (playedStoryBooks.Contains(book))
                    continue;
                
                validStoryBooks.Add(book);
            }
            if (validStoryBooks.Count < 1) return null;
            int randomIndex = Random.Range(0, validStoryBooks.Count);
            return validStoryBooks[randomIndex];
        }
        
        // The Skip Story preference set to "true" skips every book except the ending.
        if (PlayerPrefs.HasKey("Skip Story") && PlayerPrefs.GetString("Skip Story") == "true" && currentStoryBook != EndGameStoryBook)
        {
            currentStoryBook = null;
        }
        else
        {
            currentStoryBook = GetStoryBook();
        }
        // No book means no pages: gameplay starts at once and the canvas is not shown.
        if (currentStoryBook == null)
        {
            StartGameplay();
            return;
        }
        if (!playedStoryBooks.Contains(currentStoryBook))
        {
            playedStoryBooks.Add(currentStoryBook);
        }
        TextCanvasGroup.alpha = 1f;
        RootCanvasGroup.alpha = 1f;
        SkipInputActionReference.action.Enable();
        NextPageInputActionReference.action.Enable();
        CanvasRoot.SetActive(true);
        // Enabling the component lets Update read the page and skip actions.
        enabled = true;
        InputManager.DisableInputs();
        // Moves from index -1 to page 0 and fades it in.
        GoToNextPage();
    }

    public static void ShowEndStoryBook(bool secretEnd = false)
    {
        if(ProtectedSingletonBehavior<StoryBookManager>.Instance)
            ProtectedSingletonBehavior<StoryBookManager>.Instance.DoShowEndStoryBook(secretEnd);
    }
    private void DoShowEndStoryBook(bool secretEnd = false)
    {
        CanvasRoot.SetActive(true);
        enabled = true;
        StartCoroutine(EndStoryBookSequence(secretEnd));
    }
    
    private IEnumerator EndStoryBookSequence(bool secretEnd = false)
    {
        // The secret ending replaces EndGameStoryBook itself, so the equality checks elsewhere
        // treat it as the ending.
        if (secretEnd) { EndGameStoryBook = SecretEndStoryBook; }
        currentStoryBook = EndGameStoryBook;
        fadingEndSequence = true;
        // The secret ending skips the root fade-in. DoShowStoryBook then sets root alpha to 1
        // either way.
        if(!secretEnd) yield return DoFade(RootCanvasGroup, true);
        fadingEndSequence = false;
        // With currentStoryBook set to the ending, the skip preference is ignored and the ending
        // is picked.
        ShowStoryBook();
    }

    private void HideStoryBook()
    {
        if (isHidingRoot) return;

        // Stops any running fade so its completion cannot change flags after the hide starts.
        StopAllCoroutines();
        isHidingRoot = true;
        SkipInputActionReference.action.Disable();
        NextPageInputActionReference.action.Disable();
        ContinueButtonPrompt.SetActive(false);
        SkipButtonPrompt.SetActive(false);

        // The ending keeps the root canvas up and gives no control back. Instead, the completion
        // of the text fade-out in DoFade starts game over.
        if (currentStoryBook == EndGameStoryBook)
        {
            fadingEndSequence = true;
        }
        else
        {
            // Controls return right away while both groups fade out. The root fade-out then resets
            // the manager.
            StartGameplay();
            StartCoroutine(DoFade(RootCanvasGroup, false));
        }
        StartCoroutine(DoFade(TextCanvasGroup, false));
    }

    private void GoToNextPage()
    {
        // Page turns wait for the current fade-in to finish.
        if (isFadingText) return;

        // With 3 pages the index goes -1, 0, 1, 2, and at 2 the next press hides the book.
        if (currentStoryIndex >= currentStoryBook.ChapterPages.Length - 1)
        {
            HideStoryBook();
            return;
        }
        
        currentStoryIndex++;
        
        isFadingText = true;
        // StartCoroutine runs DoFade up to its first yield at once, so alpha is already 0 when the
        // new text is assigned below.
        StartCoroutine(DoFade(TextCanvasGroup, true));

        StoryText.text = currentStoryBook.ChapterPages[currentStoryIndex];
    }

    private void StartGameplay()
    {
        InputManager.EnableInputs();
        // The round notice is handed to DelayedActionController with a 1f delay, bound to this
        // component.
        DelayedActionController.StartAction(ShowRoundNotification, 1f, this);
        return;

        void ShowRoundNotification()
        {
            int round = Global.SessionProgressData.CurrentRound;
            // Shown only from round 2 on, and only while GameSession.AreasCompleted is not above
            // 0.
            if (round < 2 || GameSession.AreasCompleted > 0) return;
            
            string roundColor = Global.HardMode ? "<color=#FF7255>Path of Torment" : "<color=lightblue>Path of Absolution";
            
            // The title is the mode label followed by the round number, so round 3 puts " 3" after
            // the label.
            string title = string.Format("{0} {1}", roundColor, round);
            string desc = "You have been cursed.\nYou have forgotten your acquired skills.\nEnimatik's minions grow stronger...";
            
            UnlockUI.ActivatePrompt(title,desc);
        }
    }

    /// <summary>
    /// Fades alpha from 0 to 1 or from 1 to 0 over FadeTime seconds of scaled time on a smoothstep
    /// curve, then applies the end effects below.
    /// </summary>
    private IEnumerator DoFade(CanvasGroup canvasGroup, bool fadeIn)
    {
        float time = 0f;
        float start = fadeIn ? 0 : 1;
        float end = fadeIn ? 1 : 0;

        canvasGroup.alpha = start;
        
        while (time < FadeTime)
        {
            // Yields first, so the start alpha is shown for one frame before it changes.
            yield return null;
            time += Time.deltaTime;

            float t = LerpFunctions.SmoothStep(time / FadeTime);
            
            canvasGroup.alpha = Mathf.Lerp(start, end, t);
        }
        
        // Sets the exact end value whatever the last frame's step produced.
        canvasGroup.alpha = end;

        // Only a root fade-out ends a normal book. It clears the flags, book and index, disables
        // the component and hides the canvas.
        if (canvasGroup == RootCanvasGroup && !fadeIn)
        {
            isHidingRoot = false;
            enabled = false;
            CanvasRoot.SetActive(false);
            currentStoryBook = null;
            currentStoryIndex = -1;
        }
        else
        {
            // Any other fade, including the ending's root fade-in, clears isFadingText.
            isFadingText = false;
            // Game over starts only when the ending's text fades out after HideStoryBook set
            // fadingEndSequence.
            if (currentStoryBook == EndGameStoryBook && !fadeIn && fadingEndSequence)
            {
                PlayerLogic.Player.StartGameOver(string.Empty, true);
            }
        }
    }
}
