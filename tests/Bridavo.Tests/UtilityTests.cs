/*
 * Checks the general-purpose utilities one call at a time. File tests each work in a fresh folder
 * from TempFolder and delete it when done. The flag tests cover FlagManager indexing together with
 * the bit values of Flag32 and Flag64. The factory test builds plain objects, then prefab copies,
 * then pooled copies whose reuse order and activation it checks. The class is in xUnit collection
 * "Engine", so its tests do not run in parallel with other tests in that collection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using MelmeRa;
using MelmeRa.CSVData;
using MelmeRa.Factory;
using MelmeRa.FlagMgr;
using UnityEngine;
using Xunit;

namespace Bridavo.Tests
{
	/// <summary>
	/// The calls offered to other code: CSVTable, BridavoFileUtil, the flag sets and FlagTest, the factories and the
	/// object pool, BridavoEnum.Parse.
	/// </summary>
	[Collection("Engine")]
	public class UtilityTests
	{
		/// <summary>A record for the XML, binary and AES files.</summary>
		[Serializable]
		public class Record
		{
			public int id;
			public string name;
		}

		/// <summary>A product base and one product for Factory.</summary>
		public class Shape
		{
			public virtual string Name() { return "shape"; }
		}

		/// <summary>
		/// Overrides Name so that a created product can be told apart from the base type.
		/// </summary>
		public class Circle : Shape
		{
			public override string Name() { return "circle"; }
		}

		private static string TempFolder()
		{
			// The "N" format gives 32 hex digits without dashes, so each call gets its own folder
			// and runs cannot collide.
			string dir = Path.Combine(Path.GetTempPath(), "bridavo-util-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			return dir;
		}

		[Fact]
		public void CSVTable_ParseCSVFromFile_FillsRows()
		{
			string dir = TempFolder();
			string path = Path.Combine(dir, "stage.csv");
			// The first line holds the types and the second the column names; only the two rows
			// after them become list entries.
			File.WriteAllText(path, "int,text\nID,Name\n7,Lake\n8,Shrine\n");
			CSVTable<StageTable> table = new CSVTable<StageTable>();
			table.ParseCSVFromFile(path);
			Assert.Equal(2, table.list.Count);
			Assert.Equal(8, table.list[1].ID);
			Assert.Equal("Shrine", table.list[1].Name);
			// The folder is deleted recursively, taking the CSV with it.
			Directory.Delete(dir, true);
		}

		[Fact]
		public void FileUtil_SimpleCSV_ReadsTheFirstLineOfAFileAndTheRowsOfAResource()
		{
			string dir = TempFolder();
			string path = Path.Combine(dir, "simple.csv");
			// The file has two lines, but only the three cells of the first line are expected
			// back.
			File.WriteAllText(path, "a,b,c\nd,e\n");
			Assert.Equal(new List<string> { "a", "b", "c" }, BridavoFileUtil.LoadSimpleCSV(path));
			// The resource's first line (the types) is skipped.
			Assert.Equal(new List<string> { "ID", "Name", "1", "Forest", "2", "Cave" }, BridavoFileUtil.LoadSimpleCSVFromTextAssets("CSV/TestStage"));
			// A missing resource gives null rather than an exception.
			Assert.Null(BridavoFileUtil.LoadSimpleCSVFromTextAssets("CSV/NoSuchTable"));
			Directory.Delete(dir, true);
		}

		[Fact]
		public void FileUtil_BinaryXmlAndAesFiles_RoundTrip()
		{
			string dir = TempFolder();
			// Sixteen ASCII characters encode to 16 UTF-8 bytes, the AES-128 key size.
			string key = "0123456789abcdef";
			Record record = new Record { id = 3, name = "Mira" };

			BridavoFileUtil.Serialize(Path.Combine(dir, "r.bin"), record);
			Record binary = (Record)BridavoFileUtil.Deserialize(Path.Combine(dir, "r.bin"));
			BridavoFileUtil.SerializeXML(Path.Combine(dir, "r.xml"), record);
			Record xml = BridavoFileUtil.DeserializeXML<Record>(Path.Combine(dir, "r.xml"));
			BridavoFileUtil.SerializeAES(Path.Combine(dir, "r.aes"), key, record);
			Record aes = (Record)BridavoFileUtil.DeserializeAES(Path.Combine(dir, "r.aes"), key);

			foreach (Record r in new Record[] { binary, xml, aes })
			{
				Assert.Equal(3, r.id);
				Assert.Equal("Mira", r.name);
			}
			// The name must not be readable as text in the encrypted file.
			Assert.DoesNotContain("Mira", Encoding.UTF8.GetString(File.ReadAllBytes(Path.Combine(dir, "r.aes"))));

			byte[] keyBytes = Encoding.UTF8.GetBytes(key);
			byte[] iv = BridavoFileUtil.GenerateIV();
			// Sixteen bytes is the AES block size, which is the length an IV has.
			Assert.Equal(16, iv.Length);
			byte[] cipher = BridavoFileUtil.EncryptAES_StringToBytes("hello", keyBytes, iv);
			Assert.Equal("hello", BridavoFileUtil.DecryptAES_StringFromBytes(cipher, keyBytes, iv));
			Directory.Delete(dir, true);
		}

		[Fact]
		public void Flags_SetClearAndReportEachFlag()
		{
			// The manager's size is taken from the enum's MAX_FLAGS member.
			FlagManager<FlagTest.TestFlags> manager = new FlagManager<FlagTest.TestFlags>((int)FlagTest.TestFlags.MAX_FLAGS);
			manager[FlagTest.TestFlags.Flee] = true;
			Assert.True(manager.HasFlag(FlagTest.TestFlags.Flee));
			Assert.False(manager[FlagTest.TestFlags.Attack]);
			manager.AllOn();
			Assert.True(manager[FlagTest.TestFlags.Stroll]);
			manager.ClearFlags();
			Assert.False(manager[FlagTest.TestFlags.None]);

			Flag32<FlagTest.TestFlags> flag32 = new Flag32<FlagTest.TestFlags>();
			flag32.FlagOn(FlagTest.TestFlags.Attack, FlagTest.TestFlags.Stroll);
			// 0b1010 has bits 1 and 3 set, one for each of the two flags turned on.
			Assert.Equal(0b1010u, flag32.Value);
			flag32.FlagOff(FlagTest.TestFlags.Stroll);
			Assert.True(flag32.HasFlag(FlagTest.TestFlags.Attack));
			Assert.False(flag32.HasFlag(FlagTest.TestFlags.Stroll));
			flag32.AllOn();
			// AllOn sets all 32 bits.
			Assert.Equal(uint.MaxValue, flag32.Value);

			Flag64<int> flag64 = new Flag64<int>();
			flag64.FlagOn(40);
			flag64.FlagOn(1, 2);
			// Int flags are bit positions: bit 40, plus bits 1 and 2, which make 6 (0b110).
			Assert.Equal((1UL << 40) | 6UL, flag64.Value);
			flag64.FlagOff(40, 1);
			// With bits 40 and 1 cleared, only bit 2 is left, which is 4.
			Assert.Equal(4UL, flag64.Value);
			flag64.ClearFlags();
			Assert.False(flag64.HasFlag(2));
		}

		[Fact]
		public void FlagTest_Start_LogsOnlyFlagZeroOn()
		{
			// Console output is captured in a StringWriter; the finally block restores the console
			// and destroys the object even if the component or the step throws.
			TextWriter console = Console.Out;
			StringWriter log = new StringWriter();
			Console.SetOut(log);
			GameObject go = new GameObject("FlagTest");
			try
			{
				go.AddComponent<FlagTest>();
				// One engine step is needed for the new component's Start to run.
				EngineHost.Step();
			}
			finally
			{
				Console.SetOut(console);
				UnityEngine.Object.DestroyImmediate(go);
			}
			string text = log.ToString();
			Assert.Contains("Flag On : 0", text);
			Assert.Contains("Flag Off : 31", text);
			// "Flag O" begins both "Flag On" and "Flag Off", so this counts every logged line: 32
			// in all, and the checks above expect only bit 0 to be on.
			Assert.Equal(32, text.Split("Flag O").Length - 1);
		}

		[Fact]
		public void Factories_CreateRegisteredProductsAndPoolRotatesItsCopies()
		{
			Factory<string, Shape> factory = new Factory<string, Shape>();
			factory.Regist("circle", new Creator<Circle, Shape>());
			Assert.Equal("circle", factory.Create("circle").Name());
			// An unregistered key throws FactoryException, and so does registering a key a second
			// time.
			Assert.Throws<FactoryException>(() => factory.Create("square"));
			Assert.Throws<FactoryException>(() => factory.Regist("circle", new Creator<Circle, Shape>()));

			GameObject prefab = EngineHost.CreatePrefab("Ball");
			prefab.AddComponent<SpriteRenderer>();
			GameObjectFactory<int> objects = new GameObjectFactory<int>();
			objects.Regist(1, prefab);
			// Create returns a new copy of the prefab, placed at the given position.
			GameObject made = objects.Create(1, new Vector3(1f, 2f, 0f));
			Assert.NotSame(prefab, made);
			Assert.NotNull(made.GetComponent<SpriteRenderer>());
			Assert.Equal(new Vector3(1f, 2f, 0f), made.transform.position);
			Assert.Throws<GameObjectFactoryException>(() => objects.Create(2));

			GameObjectFactoryPool<string> pools = new GameObjectFactoryPool<string>("Pools");
			// The pool for key "ball" holds two copies of the prefab.
			ObjectPool pool = pools.RegistPool("ball", prefab, 2);
			int inits = 0;
			// The listener is added after the pool is made, and three calls are expected, one for
			// each Create below, the reused copy included.
			pool.onInit.AddListener(go => inits++);
			GameObject first = pools.Create("ball", new Vector3(1f, 1f, 0f));
			GameObject second = pools.Create("ball");
			// DestroyRecycle only deactivates the copy, so it can be handed out again.
			pools.DestroyRecycle(second);
			Assert.False(second.activeSelf);
			GameObject third = pools.Create("ball", new Vector3(5f, 0f, 0f));
			Assert.NotSame(first, second);
			// The third Create returns the first copy, not the recycled second one: with two
			// copies, the pool hands them out in turn.
			Assert.Same(first, third);
			Assert.True(third.activeSelf);
			Assert.Equal(new Vector3(5f, 0f, 0f), third.transform.position);
			// Pooled copies are parented under an object named after their key.
			Assert.Equal("ball", third.transform.parent.name);
			Assert.Equal(3, inits);
			Assert.Same(pool, pools.GetPool("ball"));

			UnityEngine.Object.DestroyImmediate(made);
			// Destroying the root of the pooled copy's hierarchy also removes the pool objects
			// under it.
			UnityEngine.Object.DestroyImmediate(third.transform.root.gameObject);
		}

		[Fact]
		public void BridavoEnum_Parse_ReadsAMemberNameAndThrowsOnAnUnknownOne()
		{
			Assert.Equal(FlagTest.TestFlags.Flee, BridavoEnum.Parse<FlagTest.TestFlags>("Flee"));
			Assert.Throws<ArgumentException>(() => BridavoEnum.Parse<FlagTest.TestFlags>("Fly"));
		}
	}
}
