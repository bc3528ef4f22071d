/*
 * Bootstraps the app: Awake sets up LaunchManager and the Controller singleton. Unity runs Awake
 * before OnEnable, which loads the server scene named by Controller.csServerSceneName.
 */
using GameBase;
using UnityEngine;

public class ApplicationEntryScenes: MonoBehaviour {

    void Awake()
    {
        LaunchManager.Init();
        var ctrl = Controller.Instance;
    }

	void OnEnable () 
    {
        TextLog.writeLine(TLogType.ltAssert, "Application.LoadLevel(Controller.csServerSceneName)");
        Application.LoadLevel(Controller.csServerSceneName);
	}
	
	void Start () 
    {
	
	}
    
	// Update is called once per frame
	void Update () 
    {
	
	}
}
