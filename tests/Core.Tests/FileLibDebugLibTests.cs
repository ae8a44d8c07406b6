/*
 * Checks the binary serializer by writing two packed Record structs and a C string to a temp file,
 * reading them back in the same order, and expecting null from a buffer too short for a Record. It
 * also checks that WinFormsProgress maps a fraction onto a progress bar and label, leaves the bar
 * alone for an out-of-range value, and clears both on Reset.
 */
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using DebugLib;
using FileLib;
using Xunit;

public class FileSerializerTests
{
	/// <summary>
	/// Pack = 1 removes padding, so a Record takes 4 + 4 + 1 = 9 bytes and the bytes written are
	/// the same layout the reads expect.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	struct Record
	{
		public int id;
		public float x;
		public byte flag;
	}

	[Fact]
	public void StructsAndStringsRoundTripThroughAFile()
	{
		string file = Path.GetTempFileName();
		using (FileStream f = new FileStream(file, FileMode.Create))
		{
			FileSerializer.WriteObject(f, new Record { id = 7, x = 2.5f, flag = 1 });
			FileSerializer.WriteObject(f, new Record { id = 8 });
			FileSerializer.WriteAsCString(f, "grass");
		}
		using (FileStream f = new FileStream(file, FileMode.Open))
		{
			Record r = (Record)FileSerializer.ReadStruct(f, typeof(Record));
			Assert.Equal(7, r.id);
			Assert.Equal(2.5f, r.x);
			Assert.Equal(1, r.flag);
			// The count overload returns an object array; count 1 reads the single Record after
			// the first one, whose fields were never set and so are zero.
			object[] rest = FileSerializer.ReadStruct(f, typeof(Record), 1);
			Assert.Equal(8, ((Record)rest[0]).id);
			Assert.Equal("grass", FileSerializer.ReadString(f, 16));
		}
		// Three bytes are fewer than the nine a packed Record needs, and the test expects null for
		// that.
		Assert.Null(FileSerializer.RawDeserialize(new byte[3], typeof(Record)));
	}
}

public class WinFormsProgressTests
{
	[Fact]
	public void FractionIsScaledOntoTheBarAndBadValuesAreKept()
	{
		ProgressBar bar = new ProgressBar();
		Label label = new Label();
		WinFormsProgress progress = new WinFormsProgress(bar, label);
		progress.Reset("Loading");
		// The bar's default range is 0 to 100, so the fraction 0.42 is expected to show as 42.
		progress.Percentage = 0.42f;
		Assert.Equal(42, bar.Value);
		Assert.Equal("Loading", label.Text);
		// 2 lies outside 0..1: the bar must keep 42 while the property still reports the 2 it was
		// given.
		progress.Percentage = 2f;
		Assert.Equal(42, bar.Value);
		Assert.Equal(2f, progress.Percentage);
		progress.Reset();
		Assert.Equal("", label.Text);
		Assert.Equal(0, bar.Value);
	}
}
