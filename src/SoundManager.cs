using UnityEngine;

public enum EGameSfx {
	SND_SFX_CLICK
};

/// <summary>
/// Makes itself on first use and lasts across levels. Music and sfx each have their own
/// AudioSource; sfx clips are loaded from Resources under the EGameSfx name.
/// </summary>
public class SoundManager : MonoBehaviour {
	
	private static SoundManager instance;
	public AudioSource musicSource;
	public AudioSource sfxSource;
	
	public static SoundManager Instance {
		get {
			if(instance == null){
				GameObject obj = new GameObject("SoundManager");
				DontDestroyOnLoad(obj);
				instance = obj.AddComponent<SoundManager>();
				instance.musicSource = obj.AddComponent<AudioSource>();
				instance.musicSource.loop = true;
				instance.sfxSource = obj.AddComponent<AudioSource>();
			}
			return instance;
		}
	}
	
	public void PlaySfxSound(EGameSfx sfx){
		sfxSource.clip = Resources.Load(sfx.ToString(), typeof(AudioClip)) as AudioClip;
		sfxSource.Play();
	}
	
	public void PauseBackgroundMusic(){
		musicSource.Pause();
	}
	
	public void ResumeBackgroundMusic(){
		musicSource.UnPause();
	}
	
	public void PauseSfxSound(){
		sfxSource.Pause();
	}
	
	public void ResumeSfxSound(){
		sfxSource.UnPause();
	}
	
	public void ResumeAll(){
		ResumeBackgroundMusic();
		ResumeSfxSound();
	}
}
