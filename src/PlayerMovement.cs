using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using UnityEngine.SocialPlatforms;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
public class PlayerMovement : MonoBehaviour
{
    public float ticker = 0.7f;
    public float tapTicker = 0.1f;
    public float targetTime;
    public float tapTargetTime;
    public Transform rightBounds;
    public Transform leftBounds;
    public Vector3 curPos;
    public GameObject stem;
    private Vector2 fingerStartPos = Vector2.zero;
    private float minSwipeDist = 50.0f;
    private float maxSwipeTime = 0.5f;
    private float maxTapTime = 0.3f;
    public int score;
    public Text text;
    public float cameraHeightOffset;
    public GameObject mainCamera;
    private Queue<int> movementQueue = new Queue<int>();
    public GameObject enemy;
    public GameObject gameOverPanel;
    public GameObject controlsPanel;
    public GameObject startButton;
    public float cameraSpeed;
    public float startTime;
    public Quaternion origCameraRotation;
    public Transform origCameraPosition;
    bool turnedLeft;
    bool turnedRight;
    public bool started;
    public bool moving;
    public bool alive = true;
    public Text secondWindCostText;
    public GameObject secondWindPanel;
    public GameObject secondWindYesButton;
    public GameObject secondWindAdButton;
    public GameObject collidedEnemy;
    public GameObject steelBeam;
    bool blinking;
    float blinkFlashRate;
    Renderer blinkRenderer;
    public bool invincible;
    public StemController stems;
    public BirdController birds;
    public Mesh straightStem;
    public Mesh curvedStem;
    public Mesh curvedStemReversed;
    public GameObject particles;

    public Texture[] sunflowerTextures = new Texture[3];
    public Texture[] birdTextures = new Texture[7];


    float fingerStartTime;
    bool isSwipe;
    Vector2 input;

    void Start ()
    {
        score = 0;
        gameOverPanel.SetActive(false);
        cameraHeightOffset = mainCamera.transform.position.y - gameObject.transform.position.y;
        turnedLeft = false;
        turnedRight = false;
        gameObject.GetComponent<Renderer>().material.mainTexture = sunflowerTextures[0];
        origCameraRotation = mainCamera.transform.rotation;
        origCameraPosition = mainCamera.transform;
        blinkRenderer = GetComponent<Renderer>();
	stemHeight = stem.GetComponent<MeshFilter>().sharedMesh.bounds.size.y;
        secondWindPanel.SetActive(false);

        achievement50 = false;
        achievement100 = false;
        achievement200 = false;
        achievement300 = false;
        achievement400 = false;

        achievementbirds01 = false;
        achievementbirds02 = false;
        achievementbirds03 = false;
        achievementbirds04 = false;
        achievementbirds05 = false;

        achievementshoot01 = false;
        achievementshoot02 = false;

        achievementSecondWind01 = false;
        achievementSecondWind02 = false;
        achievementSecondWind03 = false;

        achievementSeedCollect01 = false;
        achievementSeedCollect02 = false;

        birdsKilled = 0;
	}

    public void StartPlayer(){
        if(!GameManager.instance.theme.isPlaying && GameManager.instance.playMusic){
            GameManager.instance.theme.Play();
        }
        GameManager.instance.birdsBackground.Play();
        startButton.SetActive(false);
        if(GameManager.instance.showTutorial){
            GameManager.instance.seedScore += 6;
            GameManager.instance.UpdateSeedScore();
            tutorial.TutorialBegin();
            GameManager.instance.showTutorial = false;
        }
        else{
            started = true;
        }
    }

    void Update ()
    {
        if(blinking){
            blinkRenderer.enabled = !blinkRenderer.enabled;
        }

        if(!isMoving && movementQueue.Count > 0){
            isMoving = true;
            moveDirection = movementQueue.Dequeue();
            if((moveDirection == -1 && transform.position.x + ((stemHeight/40) * moveDirection) > leftBounds.position.x)
            || (moveDirection == 1 && transform.position.x + ((stemHeight/40) * moveDirection) < rightBounds.position.x)
            || moveDirection == 0){
                StartCoroutine(move(transform));
            }
            else{
                isMoving = false;
            }
        }

        if(alive && started){
            if(Input.GetKeyDown("w")){
                movementQueue.Enqueue(0);
                direction = Vector3.up;
            }
            else if(Input.GetKeyDown("a") && !turnedRight && leftBounds.position.x < transform.position.x){
                movementQueue.Enqueue(-1);
                direction = Vector3.up;
            }
            else if(Input.GetKeyDown("d") && !turnedLeft && rightBounds.position.x > transform.position.x){
                movementQueue.Enqueue(1);
                direction = Vector3.up;
            }
            if(Time.time > targetTime){
                movementQueue.Enqueue(0);
                previousDirection = 0;
                targetTime = Time.time + ticker;
            }
        }

        if(score >= 50 && !achievement50){
        #if UNITY_ANDROID
            Social.ReportProgress ("ACHIEVEMENT_ID_HEIGHT_50", 100, result => {
            if (result){
                Debug.Log("Successfully reported height of 50");
            }
            else
            {
                Debug.Log("Failed to report achievement");
            }
                });

        #endif

            achievement50 = true;
        }

        if(score >= 100 && !achievement100){

        #if UNITY_ANDROID
            Social.ReportProgress ("ACHIEVEMENT_ID_HEIGHT_100", 100, result => {
            if (result){
                Debug.Log("Successfully reported height of 100");
            }
            else
            {
                Debug.Log("Failed to report achievement");
            }
                });

        #endif

            achievement100 = true;
        }

        if(score >= 200 && !achievement200){

        #if UNITY_ANDROID
            Social.ReportProgress ("ACHIEVEMENT_ID_HEIGHT_200", 100, result => {
            if (result){
                Debug.Log("Successfully reported height of 200");
            }
            else
            {
                Debug.Log("Failed to report achievement");
            }
                });

        #endif

            achievement200 = true;
        }

        if(score >= 300 && !achievement300){

        #if UNITY_ANDROID
            Social.ReportProgress ("ACHIEVEMENT_ID_HEIGHT_300", 100, result => {
            if (result){
                Debug.Log("Successfully reported height of 300");
            }
            else
            {
                Debug.Log("Failed to report achievement");
            }
                });

        #endif

            achievement300 = true;
        }

        if(score >= 400 && !achievement400){

        #if UNITY_ANDROID
            Social.ReportProgress ("ACHIEVEMENT_ID_HEIGHT_400", 100, result => {
            if (result){
                Debug.Log("Successfully reported height of 400");
            }
            else
            {
                Debug.Log("Failed to report achievement");
            }
                });

        #endif

            achievement400 = true;
        }






        if(birdsKilled >= 10 && !achievementbirds01){
            Debug.Log("killed 10 birds!");

        #if UNITY_ANDROID
            Social.ReportProgress ("ACHIEVEMENT_ID_BIRDS_10", 100, result => {
            if (result){
                Debug.Log("Successfully reported 10 birds killed");
            }
            else
            {
                Debug.Log("Failed to report achievement");
            }
                });

        #endif

            achievementbirds01 = true;
        }

        if(birdsKilled >= 20 && !achievementbirds02){
        #if UNITY_ANDROID
            Social.ReportProgress ("ACHIEVEMENT_ID_BIRDS_20", 100, result => {
            if (result){
                Debug.Log("Successfully reported 20 birds killed");
            }
            else
            {
                Debug.Log("Failed to report achievement");
            }
                });

        #endif

            achievementbirds02 = true;
        }

        if(birdsKilled >= 50 && !achievementbirds03){
        #if UNITY_ANDROID
            Social.ReportProgress ("ACHIEVEMENT_ID_BIRDS_50", 100, result => {
            if (result){
                Debug.Log("Successfully reported 50 birds killed");
            }
            else
            {
                Debug.Log("Failed to report achievement");
            }
                });

        #endif

            achievementbirds03 = true;
        }

        if(birdsKilled >= 100 && !achievementbirds04){
        #if UNITY_ANDROID
            Social.ReportProgress ("ACHIEVEMENT_ID_BIRDS_100", 100, result => {
            if (result){
                Debug.Log("Successfully reported 100 birds killed");
            }
            else
            {
                Debug.Log("Failed to report achievement");
            }
                });

        #endif

            achievementbirds04 = true;
        }

        if(birdsKilled >= 200 && !achievementbirds05){
        #if UNITY_ANDROID
            Social.ReportProgress ("ACHIEVEMENT_ID_BIRDS_200", 100, result => {
            if (result){
                Debug.Log("Successfully reported 200 birds killed");
            }
            else
            {
                Debug.Log("Failed to report achievement");
            }
                });

        #endif

            achievementbirds05 = true;
        }






        if(shotsFired >= 25 && !achievementshoot01){
        #if UNITY_ANDROID
            Social.ReportProgress ("ACHIEVEMENT_ID_SHOTS_25", 100, result => {
            if (result){
                Debug.Log("Successfully reported 25 shots fired");
            }
            else
            {
                Debug.Log("Failed to report achievement");
            }
                });

        #endif

            achievementshoot01 = true;
        }

        if(shotsFired >= 50 && !achievementshoot02){
        #if UNITY_ANDROID
            Social.ReportProgress ("ACHIEVEMENT_ID_SHOTS_50", 100, result => {
            if (result){
                Debug.Log("Successfully reported 50 shots fired");
            }
            else
            {
                Debug.Log("Failed to report achievement");
            }
                });

        #endif

            achievementshoot02 = true;
        }



        if(score >= 100 && !achievementSecondWind01 && secondWindAvailable){
        #if UNITY_ANDROID
            Social.ReportProgress ("ACHIEVEMENT_ID_NO_SECOND_WIND_100", 100, result => {
            if (result){
                Debug.Log("Successfully reported 100 without using second wind");
            }
            else
            {
                Debug.Log("Failed to report achievement");
            }
                });

        #endif

            achievementSecondWind01 = true;
        }

        if(score >= 200 && !achievementSecondWind02 && secondWindAvailable){
        #if UNITY_ANDROID
            Social.ReportProgress ("ACHIEVEMENT_ID_NO_SECOND_WIND_200", 100, result => {
            if (result){
                Debug.Log("Successfully reported 200 without using second wind");
            }
            else
            {
                Debug.Log("Failed to report achievement");
            }
                });

        #endif

            achievementSecondWind02 = true;
        }

        if(score >= 300 && !achievementSecondWind03 && secondWindAvailable){
        #if UNITY_ANDROID
            Social.ReportProgress ("ACHIEVEMENT_ID_NO_SECOND_WIND_300", 100, result => {
            if (result){
                Debug.Log("Successfully reported 300 without using second wind");
            }
            else
            {
                Debug.Log("Failed to report achievement");
            }
                });

        #endif

            achievementSecondWind03 = true;
        }




        if(seedsCollected >= 3 && !achievementSeedCollect01){
        #if UNITY_ANDROID
            Social.ReportProgress ("ACHIEVEMENT_ID_SEEDS_3", 100, result => {
            if (result){
                Debug.Log("Successfully reported 3 seeds collected");
            }
            else
            {
                Debug.Log("Failed to report achievement");
            }
                });

        #endif

            achievementSeedCollect01 = true;
        }

        if(seedsCollected >= 5 && !achievementSeedCollect02){
        #if UNITY_ANDROID
            Social.ReportProgress ("ACHIEVEMENT_ID_SEEDS_5", 100, result => {
            if (result){
                Debug.Log("Successfully reported 5 seeds collected");
            }
            else
            {
                Debug.Log("Failed to report achievement");
            }
                });

        #endif

            achievementSeedCollect02 = true;
        }
    }

    public bool secondWindAvailable = true;
    public int secondWindCost = 30;
    public int secondWindHeight;

    public void ButtonMove(int direction){
        if(alive && started){
            if(previousDirection * -1 != direction && direction != 0){
                movementQueue.Enqueue(direction);
                previousDirection = direction;
            }
            else if(direction == 0){
                movementQueue.Enqueue(direction);
                previousDirection = direction;
            }
        }
    }

    public void TutorialMove(int direction){
        if(previousDirection * -1 != direction && direction != 0){
            movementQueue.Enqueue(direction);
            previousDirection = direction;
        }
        else if(direction == 0){
            movementQueue.Enqueue(direction);
            previousDirection = direction;
        }
    }
    public bool isMoving;
    Vector3 startPosition;
    Vector3 endPosition;
    float t;
    float factor;
    float stemHeight;
    int moveDirection;
    public Tutorial tutorial;

    public IEnumerator move(Transform transform)
    {
        isMoving = true;
        startPosition = transform.position;
        Vector3 stemPosition = transform.position;
        t = 0;
        if(moveDirection != 0){
            endPosition = new Vector3(startPosition.x + (stemHeight * moveDirection), startPosition.y, startPosition.z);
        }
        else if(moveDirection == 0){
            endPosition = new Vector3(startPosition.x, startPosition.y + stemHeight, startPosition.z);
            score++;

            text.text = score.ToString();

            int numSpawned = 0;
            int numToSpawn = 0;
            float chanceToSpawn = ((float)score / GameManager.instance.difficulty) + 0.3f;
            if(chanceToSpawn > 0.8f){
                chanceToSpawn = 0.8f;
            }
            if(Random.value < chanceToSpawn){
                numToSpawn = 1;
            }
            while (numSpawned < numToSpawn){
                bool noSpawn = false;
                float xPos = Random.Range(-9, 6);
                float height = 24 + transform.position.y;
                Vector3 birdPosition = new Vector3(xPos, height, 0);
                if(steelBeam.transform.position.y + 1 > height){
                    if(steelBeam.transform.position.y - 1 < height){
                        noSpawn = true;
                    }
                }
                foreach(GameObject bird in birds.birds){
                    if(!bird.activeInHierarchy && !noSpawn){
                        bird.gameObject.transform.position = birdPosition;
                        bird.SetActive(true);
                        Texture color = birdTextures[Random.Range(0, birdTextures.Length)];
                        Renderer[] childRenders = bird.gameObject.GetComponentsInChildren<Renderer>();
                        foreach(Renderer r in childRenders){
                            r.material.mainTexture = color;
                        }
                        bird.gameObject.GetComponent<Renderer>().enabled = true;
                        if(birdPosition.x < -2 + 0.5f){
                            bird.transform.Rotate(new Vector3(0, 180, 0));
                        }
                        break;
                    }
                }
                numSpawned++;
            }
        }

        startTime = Time.time;
        Vector3 cameraPos = mainCamera.transform.position;
        Vector3 cameraEndPosition = new Vector3(cameraPos.x, endPosition.y + cameraHeightOffset, cameraPos.z);

        foreach(GameObject tempStem in stems.stems){
            if(!tempStem.activeInHierarchy){
                tempStem.gameObject.transform.position = stemPosition;
                tempStem.SetActive(true);
                switch(moveDirection)
                {
                    case -1:
                        if(turnedLeft){
                            tempStem.gameObject.GetComponent<MeshFilter>().mesh = straightStem;
                            tempStem.gameObject.transform.position =
                                new Vector3(tempStem.transform.position.x + stemHeight/2, tempStem.transform.position.y + stemHeight /2, 0);
                            tempStem.gameObject.transform.rotation = Quaternion.Euler(0,0,90f);
                        }
                        else{
                            tempStem.gameObject.GetComponent<MeshFilter>().mesh = curvedStem;
                            tempStem.gameObject.transform.rotation = Quaternion.Euler(0,0,0);
                        }
                        turnedLeft = true;
                        gameObject.GetComponent<Renderer>().material.mainTexture = sunflowerTextures[0];
                        break;
                    case 1:
                        if(turnedRight){
                            tempStem.gameObject.GetComponent<MeshFilter>().mesh = straightStem;
                            tempStem.gameObject.transform.position =
                                new Vector3(tempStem.transform.position.x + stemHeight/2, tempStem.transform.position.y + stemHeight /2, 0);
                            tempStem.gameObject.transform.rotation = Quaternion.Euler(0,0,90f);
                        }
                        else{
                            tempStem.gameObject.GetComponent<MeshFilter>().mesh = curvedStem;
                            tempStem.gameObject.transform.rotation = Quaternion.Euler(0,180,0);
                        }
                        turnedRight = true;
                        gameObject.GetComponent<Renderer>().material.mainTexture = sunflowerTextures[1];
                        break;
                    case 0:
                        if(turnedLeft){
                            tempStem.gameObject.GetComponent<MeshFilter>().mesh = curvedStemReversed;
                            tempStem.gameObject.transform.rotation = Quaternion.Euler(0,180,0);
                        }
                        else if(turnedRight){
                            tempStem.gameObject.GetComponent<MeshFilter>().mesh = curvedStemReversed;
                            tempStem.gameObject.transform.rotation = Quaternion.Euler(0,0,0);
                        }
                        else{
                            tempStem.gameObject.GetComponent<MeshFilter>().mesh = straightStem;
                            tempStem.gameObject.transform.rotation = Quaternion.Euler(0,0,0);
                        }
                        gameObject.GetComponent<Renderer>().material.mainTexture = sunflowerTextures[0];
                        turnedLeft = false;
                        turnedRight = false;
                        break;
                }
                break;
            }
        }
        while(t < 1.0f){
            t += Time.deltaTime * 15f;
            transform.position = Vector3.Lerp(startPosition, endPosition, t);
            mainCamera.transform.position = Vector3.Lerp(cameraPos, cameraEndPosition, t);
            yield return null;
        }

        isMoving = false;
        yield return 0;
    }

    bool achievement50;
    bool achievement100;
    bool achievement200;
    bool achievement300;
    bool achievement400;
    bool achievementbirds01;
    bool achievementbirds02;
    bool achievementbirds03;
    bool achievementbirds04;
    bool achievementbirds05;
    bool achievementshoot01;
    bool achievementshoot02;
    bool achievementSecondWind01;
    bool achievementSecondWind02;
    bool achievementSecondWind03;
    bool achievementSeedCollect01;
    bool achievementSeedCollect02;

    public int birdsKilled;
    public int shotsFired;
    public int seedsCollected;

    public Franticlytics analytics;
    public int birdsKilledPerSession;
    public string killedBy;
    public int secondWindAdsViewed;
    public int gameOverAdsViewed;

    private void OnCollisionEnter(Collision col)
    {
        if(!invincible){
            Application.CaptureScreenshot("flower.png");
            if(col.gameObject.tag == "Enemy" && alive && col.gameObject.GetComponent<EnemyMovement>().alive)
            {
                alive = false;
                col.gameObject.GetComponent<EnemyMovement>().moving = false;
                col.gameObject.GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
                col.gameObject.GetComponent<Rigidbody>().velocity = Vector3.zero;
                collidedEnemy = col.gameObject;
                GameManager.instance.deaths++;
                GameManager.instance.deathsByBirds++;
                killedBy = "bird";
                Death();
            }

            if(col.gameObject.tag == "UFOs" && alive){
                alive = false;

                GameManager.instance.deaths++;
                GameManager.instance.deathsByUfos++;

                killedBy = "UFO";
                Death();
            }

            if(col.gameObject.tag == "PottedPlant" && alive && col.gameObject.GetComponent<PottedPlantBehavior>().alive){
                alive = false;
                col.gameObject.GetComponent<PottedPlantBehavior>().alive = false;
                GameManager.instance.deaths++;
                GameManager.instance.deathsByPottedPlants++;

                killedBy = "potted plant";
                Death();
            }

            if(col.gameObject.tag == "SteelBeam" && alive){
                GameManager.instance.deaths++;
                GameManager.instance.deathsByBeams++;

                killedBy = "steel beam";
                Death();
            }
        }
    }

    Vector3 direction;
    int previousDirection;

    public void Death()
    {
        alive = false;
        started = false;

        if(secondWindAvailable){
            secondWindAvailable = false;
            secondWindPanel.SetActive(true);
            secondWindCostText.text = "x" + secondWindCost;
            if(GameManager.instance.seedScore >= secondWindCost){
                secondWindYesButton.SetActive(true);
                secondWindAdButton.SetActive(false);
            }
            else{
                secondWindYesButton.SetActive(false);
                secondWindAdButton.SetActive(true);
            }
        }
        else{
            FinishDeath();
        }
    }

    public void Ad(){
        secondWindYesButton.SetActive(true);
        secondWindAdButton.SetActive(false);
    }

    public void SecondWind(){
        GameManager.instance.seedScore -= secondWindCost;
        GameManager.instance.UpdateSeedScore();
        GameManager.instance.Save();

        alive = true;
        started = true;

        Blink();
        if(collidedEnemy != null){
            collidedEnemy.SetActive(false);
        }
        secondWindPanel.SetActive(false);
        secondWindHeight = score;
    }

    public void FinishDeath(){
        if(secondWindPanel.activeInHierarchy){
            secondWindPanel.SetActive(false);
        }
        gameObject.GetComponent<Rigidbody>().useGravity = true;
        gameObject.GetComponent<Rigidbody>().isKinematic = false;

        analytics.SendData();
        gameOverAdsViewed = 0;

        for(int i = 0; i < stems.stems.Length; i++)
        {
            if(stems.stems[i].activeInHierarchy)
            {
                stems.stems[i].GetComponent<Rigidbody>().useGravity = true;
                stems.stems[i].GetComponent<Rigidbody>().isKinematic = false;
            }
        }



        movementQueue.Clear();

        turnedLeft = false;
        turnedRight = false;

        if(collidedEnemy != null){
            collidedEnemy.GetComponent<Rigidbody>().useGravity = true;
        }
        gameObject.GetComponent<Renderer>().material.mainTexture = sunflowerTextures[2];
        StartCoroutine("GameOver");
    }

    IEnumerator GameOver()
    {
        yield return new WaitForSeconds(2f);

        foreach(GameObject tempStem in stems.stems){
            if(tempStem.activeInHierarchy){
                tempStem.GetComponent<Rigidbody>().useGravity = true;
                tempStem.GetComponent<Rigidbody>().isKinematic = false;
            }
        }

        if(score > GameManager.instance.highScore){
            GameManager.instance.highScore = score;
        }

        Social.ReportScore (score, "LEADERBOARD_ID_HIGH_SCORE", HighScoreCheck);

        GameManager.instance.UpdateHighScore();
        GameManager.instance.Save();
        gameOverPanel.SetActive(true);
        controlsPanel.SetActive(false);
    }

    private void HighScoreCheck(bool result)
    {
        if(result)
        {
            Debug.Log("score submission successful");
        }
        else{
            Debug.Log("score submission failed");
        }
    }

    public void Blink()
    {
        blinking = true;
        invincible = true;
        GetComponent<Rigidbody>().detectCollisions = false;
        StartCoroutine("EndBlink");
    }

    public float blinkWaitTime = 1.5f;
    IEnumerator EndBlink()
    {
        yield return new WaitForSeconds(blinkWaitTime);
        blinking = false;
        invincible = false;
        blinkRenderer.enabled = true;
        GetComponent<Rigidbody>().detectCollisions = true;
    }
}
