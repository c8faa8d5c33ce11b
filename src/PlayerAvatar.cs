/*
 * Fills a seat's name, level, flag and avatar from user storage. setUser picks the path. For the
 * Player-tagged object, it uses the local user and reuses MenuOnline.userSprite, downloading the
 * avatar only when no sprite is cached. For other seats, it subscribes to the minimal-data and
 * avatar events, then either sets up at once or queries minimal data first, and that event later
 * runs setup and the avatar download. A null user tears the seat down. OnDestroy and destroy drop
 * every event subscription.
 */
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Common.File;
using SELSALIO.Models;

public class PlayerAvatar : MonoBehaviour {

	[Header("Player info")]
	public Text userName;
	public Image userImage;
	public Image userFlag;
	public Text userLevel;
	protected LGMUser m_user;

	void Awake() {

		// Names without an underscore, or ending in "_1", stay active. Other places, such as
		// "x_3", start hidden until SetupPlayer. A non-numeric suffix makes int.Parse throw.
		string[] split = gameObject.name.Split('_');
		if (split.Length == 1)
		  return;

		int place = int.Parse(split[1]);
		if (place == 1)
		  return;
		
		gameObject.SetActive(false);

	}

	private void SetupPlayer(int uid)
	{
		gameObject.SetActive(true);

		string nick = LGApplication.app().storage().user(uid).m_nick;
		int flag = LGApplication.app().storage().user(uid).m_countryGeo;

		if (userLevel) {
			userLevel.text = LGApplication.app().storage().user(uid).m_level.ToString();
		}

		// If no flag texture exists for this code, the sprite is null and the flag is cleared.
		Texture2D texture = Resources.Load("Skins/phone/sd/img/flags/c" + flag) as Texture2D;
		
		Sprite f = texture != null ? Sprite.Create (texture, new Rect(0.0f, 0.0f, texture.width, texture.height), Vector2.zero) : null;
		if (userFlag != null) {
			userFlag.overrideSprite = f;
		}

		// The Player-tagged seat always shows the local nick, whatever uid it was given.
		if (gameObject.tag == "Player"){
			userName.text = LGApplication.app().storage().me().m_nick;
		}else{
			userName.text = nick;
		}

	}

	private void onUpdate(LGEvent e) 
	{

		if (gameObject == null)
			return;

		// Activate obgect if downloaded data
		if (e.m_error == 0)
		{
			gameObject.SetActive(true);
			SetupPlayer(m_user.m_id);
			m_user.avatarDownload();
		}
	}

	private void onAvatarDownload(LGEvent e) 
	{
        Texture2D image = m_user.m_avatarImage.image();
        if (image == null)
            return;
        // Images narrower than 16 px are ignored.
        if (image.width < 16)
            return;

        // Crops a square from the lower-left corner, so a 128x96 image uses a 96x96 region.
        int size = image.width < image.height ? image.width : image.height;
        Sprite usr = Sprite.Create(image, new Rect(0, 0, size, size), new Vector2(0, 0));

		if (gameObject.tag == "Player") {
            // Cached here so that a later setUser for the Player seat can reuse the sprite without
            // another download.
            MenuOnline.instance.userSprite = usr;
            if (userImage) {
                userImage.overrideSprite = usr;
            }
		}else{
            if (userImage){
                userImage.overrideSprite = usr;
            }
		}
	}

	public void setUser(LGMUser user)
	{
		if (user != null) {
			m_user = user;
			if (gameObject.tag == "Player") {
                if (MenuOnline.instance.userSprite == null){
					LGApplication.app().manager().eventSign(this, user.eventAvatarDownloaded, onAvatarDownload);
				}else{
                    userImage.overrideSprite = MenuOnline.instance.userSprite;
				}
				SetupPlayer(LGApplication.app().storage().me().m_id);
			}else{
				LGApplication.app().manager().eventSign(this, user.eventMinimal, onUpdate);
				LGApplication.app().manager().eventSign(this, user.eventAvatarDownloaded, onAvatarDownload);

				if (user.isValid(LGMUser.dataMinimal))	{
					SetupPlayer(user.m_id);
					user.avatarDownload();
				}else{
					user.queryMinimal();
				}
			}
		}else{
			RVGamePlace place = GetComponent<RVGamePlace>();
			if (place) {
				place.Destroy();
			}
			destroy();
		}
	}

	public void SetupOfflineUser() {

        LGFileString fileData = new LGFileString();
		if (fileData.load("userData/nick")) {
			userName.text = fileData.contentString();
		}

        LGFileImage fileImage = new LGFileImage();
		if (fileImage.load("userData/avatar.png")) {
            Texture2D image = fileImage.contentImage();
            // Uses the same lower-left square crop as downloaded avatars.
            int size = image.width < image.height ? image.width : image.height;
            Sprite usr = Sprite.Create(image, new Rect(0, 0, size, size), new Vector2(0, 0));
            userImage.overrideSprite = usr;
		}
	}

	void OnDestroy() {
		LGApplication.app().manager().eventUnsignAll(this);
	}

	public void destroy() {
		LGApplication.app().manager().eventUnsignAll(this);
	}

}
