using UnityEngine;
using System.IO;
using System.Xml.Serialization;

public class PlayerInfo {
	public int totalCoins;
	public int bestDistance;
	public int totalShield;
	public int totalWings;
	// A fresh save starts with the tutorial, music and sfx on.
	public bool isTutorialMode = true;
	public bool isSfxOn = true;
	public bool isMusicOn = true;
}

public class GameData {
	public PlayerInfo playerInfo = new PlayerInfo();
}

/// <summary>
/// Keeps the save as one XmlSerializer file under Application.persistentDataPath.
/// </summary>
public class DatabaseManager {
	
	private static DatabaseManager instance;
	public GameData gameData = new GameData();
	
	public static DatabaseManager Instance {
		get {
			if(instance == null){
				instance = new DatabaseManager();
			}
			return instance;
		}
	}
	
	private string savePath {
		get { return Path.Combine(Application.persistentDataPath, "GameData.xml"); }
	}
	
	public void loadDataBase(){
		// No save yet: start fresh.
		if(!File.Exists(savePath)){
			gameData = new GameData();
			return;
		}
		using(FileStream stream = File.OpenRead(savePath)){
			gameData = (GameData)new XmlSerializer(typeof(GameData)).Deserialize(stream);
		}
	}
	
	public void SaveDatabase(){
		using(FileStream stream = File.Create(savePath)){
			new XmlSerializer(typeof(GameData)).Serialize(stream, gameData);
		}
	}
}
