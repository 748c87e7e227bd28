using UnityEngine;

public class Tutorial : MonoBehaviour
{
    public PlayerMovement player;
    // One button each, shown in turn; its OnClick calls NextStep.
    public GameObject[] steps;
    // The direction each step moves the flower, as ButtonMove takes: 0 up, -1 left, 1 right.
    public int[] directions;
    int step;

    public void TutorialBegin()
    {
        step = 0;
        gameObject.SetActive(true);
        steps[0].SetActive(true);
    }

    public void NextStep()
    {
        player.TutorialMove(directions[step]);
        steps[step].SetActive(false);
        step++;
        if(step < steps.Length){
            steps[step].SetActive(true);
        }
        else{
            gameObject.SetActive(false);
            player.started = true;
        }
    }
}
