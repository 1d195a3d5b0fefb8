/*
 * Runs a driving loop. Start spawns the player car and seven traffic cars. Each frame, Update adds
 * to the distance, raises the speed every five seconds and moves road, buildings and traffic that
 * fall behind the car back out ahead of it. LateUpdate keeps the camera and spotlight on the car.
 * A "finish" event through eventsCallbacks stops the per-frame work. Relies on a "GUI" object
 * holding GameGUI and on objects tagged "buildings", "road" and "blocks".
 */
using UnityEngine;

public class GameLogic : MonoBehaviour
{
    const int blocksDistance = 10;

    private Car carScript;
    private GameObject car;
    private GameGUI gameGUI;
    private bool pause;
    private bool finish;
    private float speedTimer;
    
    private GameObject light;
    private Vector3 cameraOffset = new Vector3(0f, 0f, 0f);

    private GameObject[] allBuildings;
    private GameObject[] allRoads;

    private AudioSource audio;
    private AudioClip finishsound;
    private AudioClip musicMap1;
    private AudioClip musicMap2;
    private AudioClip musicMap3;

    void Start()
    {
        // The camera's starting position becomes the offset. LateUpdate keeps its x fixed and adds
        // the car's y and z.
        cameraOffset = Camera.main.transform.position;
        // createCar must run before createBlocks, which places traffic relative to the car.
        createCar();
        createBlocks();
        GameObject o = GameObject.Find("GUI");
        gameGUI = o.gameObject.GetComponent("GameGUI") as GameGUI;
        allBuildings = GameObject.FindGameObjectsWithTag("buildings");
        allRoads = GameObject.FindGameObjectsWithTag("road");
        GameObject sound = GameObject.Find("SoundsManager");

        if (sound != null) audio = sound.gameObject.GetComponent("AudioSource") as AudioSource;
        finishsound = Resources.Load("Sounds/carstop") as AudioClip;

        if (Application.loadedLevelName == "Map1Scene")
        {
            light = GameObject.Find("Spotlight");
            AudioClip clip = Resources.Load("Sounds/musicMap1") as AudioClip;
            if (audio != null && audio.clip != clip) { audio.clip = clip; audio.Play(); }
        }

        if (Application.loadedLevelName == "Map2Scene")
        {
            light = GameObject.Find("Spotlight");
            AudioClip clip = Resources.Load("Sounds/musicMap2") as AudioClip;
            if (audio != null && audio.clip != clip) { audio.clip = clip; audio.Play(); }
        }
    }

    void Update()
    {
        // Checked before the finish and pause returns, so Escape works in every state.
        if (Input.GetKeyDown(KeyCode.Escape)) Application.LoadLevel("MainScene");

        if (finish) return;

	    if (pause) return;

	    gameGUI.distance += Time.deltaTime * gameGUI.currentSpeed;
	
	    speedTimer += Time.deltaTime;
	    // Every five seconds the car's speed rises by one, starting from the 10 set in createCar.
	    // For example, it is 11 after about 5 seconds and 12 after about 10.
	    if (speedTimer > 5) { speedTimer = 0; gameGUI.setSpeedBar(1f); carScript.speed = carScript.speed + 1; }

	    positionRoad();
	    positionBuildings();
	    positionBlocks();
    }
	
	void LateUpdate() 
	{
	    // A spotlight is only looked up on Map1Scene and Map2Scene, so on other scenes this is
	    // skipped.
	    if (light != null) light.transform.position = new Vector3(car.transform.position.x, light.transform.position.y, car.transform.position.z);
		Vector3 localCameraOffsetV3 = new Vector3(cameraOffset.x, car.transform.position.y + cameraOffset.y, car.transform.position.z + cameraOffset.z );
		Camera.main.transform.position = localCameraOffsetV3;
	}
	
	void FixedUpdate() 
	{	
	}
	
	void eventsCallbacks(string ev)
	{
		// Runs before finish is set, so the stop sound plays on the first "finish" event only.
		if (ev == "finish" && !finish && audio != null) audio.PlayOneShot(finishsound);
		if (ev == "finish") { finish = true; }
	}
	
    void createCar()
    {
	    string model = PlayerPrefs.GetString("model");
	    Vector3 carPos = new Vector3(0.75f, 0.025f, 0f);
        // The "model" preference is used as a Resources path for the player car prefab.
        car = Instantiate(Resources.Load(model), carPos, Quaternion.identity) as GameObject;
        car.tag = "car";
	    carScript = car.GetComponent("Car") as Car;
	    carScript.speed = 10;
    }
	
    void positionBuildings()
    {	
	    foreach (GameObject building in allBuildings)
	    {
		    float carDist = building.transform.position.z - car.transform.position.z;
		
		    int minDist = -18;
		    int addDist = 60;
		    // TrainGroup gets a wider window. For other buildings: a building at z=0 with the car
		    // at z=19 is 19 behind, which is below -18, so it moves to z=60.
		    if (building.name == "TrainGroup") { minDist = -40; addDist = 85; }
		    if (carDist < minDist)
			{ 
				float X = building.transform.position.x;
				float Y = building.transform.position.y;
				float Z = building.transform.position.z + addDist;
				Vector3 newPos = new Vector3(X, Y, Z);
				building.transform.position = newPos;
			}
	    }
    }

    void positionRoad()
    {
	    foreach (GameObject r in allRoads)
	    {
		    float carDist = r.transform.position.z - car.transform.position.z;
		    // Road pieces 80 or more behind jump forward 160.1. For example, a piece at z=0 with
		    // the car at z=80 moves to z=160.1.
		    if (carDist <= -80) r.transform.position = new Vector3(r.transform.position.x, r.transform.position.y, r.transform.position.z + 160.1f);
	    }
	
    }
	
    void createBlocks()
    {	
        // Places seven traffic cars in lane x=±0.75, each with a model number from 1 to 7. They
        // are spaced 10 apart starting 75 ahead of the car, so i=1 is at +75 and i=7 is at +135.
        for (int i = 1; i <= 7; i++) {
		    float X = 0.75f;
		    int isMinus = Random.Range(0, 2);
		    if (isMinus == 1) { X = -0.75f; }
		    int modelId = Random.Range(1, 8);
		    string model = "Prefabs/cars/Car0"+modelId+"_low";
		
		    Vector3 carPos = new Vector3(X,car.transform.position.y, car.transform.position.z+65+(blocksDistance*i));
	        GameObject otherCar = Instantiate(Resources.Load(model), carPos, Quaternion.identity) as GameObject;
		    otherCar.tag = "blocks";
		    Car otherCarScript = otherCar.GetComponent("Car") as Car;
		    // The Car script is turned off and OtherCar is added instead.
		    otherCarScript.enabled = false;
		    otherCar.AddComponent<OtherCar>();
	    }	
    }
	
    void positionBlocks()
    {
	    // Looked up by tag on every frame rather than cached like roads and buildings.
	    GameObject[] blocks = GameObject.FindGameObjectsWithTag("blocks");
	    foreach (GameObject block in blocks)
	    {

		    float carDist = block.transform.position.z - car.transform.position.z;
		    // A block 10 or more behind is moved 80 ahead of the car in a random lane.
		    if (carDist <= -blocksDistance)
		    {
			    float X = 0.75f;
			    int isMinus = Random.Range(0, 2);
			    if (isMinus == 1) { X = -0.75f; }
			    int isChange = Random.Range(0, 3);
			    // A roll of 1 out of 0 to 2 leaves the whole method, so this block and any later
			    // ones stay where they are until a later frame.
			    if (isChange == 1) { return; }
			    Vector3 newPos = new Vector3(X,car.transform.position.y, car.transform.position.z + 80);
			    block.transform.position = newPos;
		    }
	    }
    }
}
