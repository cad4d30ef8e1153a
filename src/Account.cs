/*
 * Keeps the player's whole save as one lazily loaded Account. The first read of Instance runs
 * Load, which builds a fresh account when LoadBytes returns null, or otherwise unpacks the stored
 * bytes back into an Account, and then lets the listed sub-data run OnLoaded. Save turns the
 * account into JSON, zlib-compresses it and writes a 4-byte length followed by the compressed
 * bytes. SaveGame runs currency.OnSaveGame before saving. The plugin property creates its account
 * plugin once, native or dummy depending on Debugger.IsMoible.
 */
using UnityEngine;
using System.IO;
using System.Text;

namespace Jalledex
{
	/// <summary>
	/// 玩家帐号系统
	/// </summary>
	public class Account
	{
		const string SavePath = "sav.data";
		static Account instance;
		[Serialize]
		public int version = 1;

		[Serialize]
		public SettingData setting = new SettingData();

		[Serialize]
		public CurrencyData currency = new CurrencyData();

		[Serialize]
		public LevelData level = new LevelData();

		[Serialize]
		public CarData car = new CarData();

		[Serialize]
		public RoleData role = new RoleData();

        [Serialize]
        public ItemData item = new ItemData();

		[Serialize]
		public TaskData task = new TaskData();

		[Serialize]
		public LuckyBoxData luckyBox = new LuckyBoxData();

		[Serialize]
		public WonderfulActivityData wonderful = new WonderfulActivityData();

		[Serialize]
		public EveryDayChallengeData everyDayChallenge = new EveryDayChallengeData();

		[Serialize]
		public DailySignedData dailySigned = new DailySignedData();

		[Serialize]
        public NewbieGuideData newbieGuideData = new NewbieGuideData();
        [Serialize]
        public ShopData shop = new ShopData();
        [Serialize]
        public LunpanData lunpan = new LunpanData();

        /// <summary>
        /// Protected so other code does not construct accounts; Load is where the shared instance
        /// is created.
        /// </summary>
        protected Account()
		{

		}

		public static Account Instance
		{
			get
			{
				if (instance == null)
					Load();

				return instance;
			}
			private set
			{
				instance = value;
			}
		}

		static AccoutPlugin plugin_;
		public static AccoutPlugin plugin
		{
			get
			{
				if (plugin_ == null)
				{
					if (Debugger.IsMoible)
					{
						plugin_ = AccoutPlugin.Create<NativeAccountPlugin>();
					}
					else
					{
						plugin_ = AccoutPlugin.Create<DummyAccoutPlugin>();
					}
				}

				return plugin_;
			}
		}

        /// <summary>
        /// Starting kit for a fresh save: the car and the role in the first row (key index 0) of
        /// each database, plus 10 Hearts.
        /// </summary>
        void OnNewAccountCreated()
        {
            ExcelDatabase carDB = Singleton<GameAssetMgr>.Instance.carDB;
     

            car.AddCar(carDB.GetRow<CarTemplate>(carDB.GetKey(0)).templateId);

            ExcelDatabase roleDB = Singleton<GameAssetMgr>.Instance.roleDB;
            role.AddRole(roleDB.GetRow<RoleTemplate>(roleDB.GetKey(0)).templateId);

            //初始10血量
            currency.AddMoney(CurrencyType.Heart, 10);
        }


		static void Load()
		{
			byte[] content = AssetManager.LoadBytes(SavePath);

			if (content == null)
			{
				instance = new Account();

                instance.OnNewAccountCreated();
			}
			else
			{
				MemoryInputStream stream = new MemoryInputStream(content);
				DataInputStream inputstream = new DataInputStream(stream);
				// The header holds the compressed length, so decompression starts at offset 4;
				// e.g. a 504-byte file gives length 500 and inflates bytes 4 to 503.
				int length = inputstream.ReadInt32();
				byte[] bytes = IOUtil.DecompressZlib(content, 4, length);
				string json = System.Text.Encoding.UTF8.GetString(bytes);

				instance = JsonSerializer.Deserialize(json) as Account;
			}

			//初始化数据
			instance.currency.OnLoaded();
			instance.task.OnLoaded();
            instance.item.OnLoaded();
			instance.luckyBox.OnLoaded();
			instance.wonderful.OnLoaded();
			instance.everyDayChallenge.OnLoaded();
            instance.level.OnLoaded();
            instance.lunpan.OnLoaded();
		}

		public static void Save()
		{
			if (instance == null)
				return;

			// Instance is already non-null here, so this read does not trigger a Load.
			string json = JsonSerializer.Serialize(Instance);
			IOUtil.CreateDirectory(AssetManager.ExternalPath);
			string filepath = AssetManager.ExternalPath + "/" + SavePath;

			using (FileStream filestream = new FileStream(filepath, FileMode.OpenOrCreate))
			{
				byte[] bytes = System.Text.Encoding.UTF8.GetBytes(json);
				byte[] output = IOUtil.CompressZlib(bytes, 0, bytes.Length);
				// The buffer gets 8 spare bytes, but only the 4-byte header plus payload reaches
				// the file because the write stops at CurrentPosition; e.g. 500 compressed bytes
				// give a 508-byte buffer and a 504-byte file.
				MemoryOutputStream ms = new MemoryOutputStream(output.Length + 8);
				DataOutputStream stream = new DataOutputStream(ms);
				stream.WriteInt32(output.Length);
				stream.Write(output, 0, output.Length);

				filestream.Write(stream.GetBuffer(), 0, stream.CurrentPosition());
				filestream.Flush();
				filestream.Close();
			}

		}

		//游戏内的存档，可以比较频繁使用
		public static void SaveGame()
		{
			// Save sits in finally, so a failure in OnSaveGame is logged and still followed by a
			// save; the early return for a null instance also reaches Save, which then exits on
			// its own check.
			try
			{
				if (instance == null)
					return;

				instance.currency.OnSaveGame();
			}
			catch (System.Exception ex)
			{
				Debugger.Error(ex.ToString());
			}
			finally
			{
				Save();
			}
		}
	}
}
