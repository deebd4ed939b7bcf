/// <summary>
/// Holds three values for one record: a LoginResult passed to the constructor, an optional Guid id
/// and a string label. Every Read method returns one field as it stands, and every Write method
/// overwrites one field with no checks and no change events. A value written through any Write
/// method or property is therefore what every reader of that field sees next. The item is assigned
/// only in the constructor, through the private setter of Item, and no method here replaces it
/// later. The id and label can be changed at any time and in any order, and each write fully
/// replaces the earlier value.
/// </summary>
public class DocumentRecord
{
	/// <summary>
	/// Set once by the constructor and readable through Item and every ReadItem method.
	/// </summary>
	private LoginResult item;
	/// <summary>
	/// Stays null until a WriteId method or the Id setter assigns it; readers must check HasValue
	/// before using Value, which throws InvalidOperationException when the id is empty.
	/// </summary>
	private System.Nullable<System.Guid> id;
	/// <summary>
	/// Starts as null because the constructor never sets it; the Write methods store any string,
	/// including null or empty, unchanged.
	/// </summary>
	private string label;
	/// <summary>
	/// Returns the current label, or null if neither a WriteLabel method nor the Label setter has
	/// run yet.
	/// </summary>
	public string ReadLabel1()
	{
		return this.label;
	}
	/// <summary>
	/// Overwrites the id; passing null clears it, so a later ReadId call returns null.
	/// </summary>
	public void WriteId2(System.Nullable<System.Guid> value)
	{
		this.id = value;
	}
	public void WriteId3(System.Nullable<System.Guid> value)
	{
		this.id = value;
	}
	public void WriteId4(System.Nullable<System.Guid> value)
	{
		this.id = value;
	}
	public System.Nullable<System.Guid> ReadId5()
	{
		return this.id;
	}
	public string ReadLabel6()
	{
		return this.label;
	}
	public void WriteId7(System.Nullable<System.Guid> value)
	{
		this.id = value;
	}
	public string ReadLabel8()
	{
		return this.label;
	}
	public System.Nullable<System.Guid> ReadId9()
	{
		return this.id;
	}
	public string ReadLabel10()
	{
		return this.label;
	}
	public string ReadLabel11()
	{
		return this.label;
	}
	public void WriteId12(System.Nullable<System.Guid> value)
	{
		this.id = value;
	}
	public void WriteId13(System.Nullable<System.Guid> value)
	{
		this.id = value;
	}
	public void WriteId14(System.Nullable<System.Guid> value)
	{
		this.id = value;
	}
	/// <summary>
	/// Returns whatever the constructor stored, since no method here assigns item afterwards.
	/// </summary>
	public LoginResult ReadItem15()
	{
		return this.item;
	}
	/// <summary>
	/// Replaces the label without trimming or validation, and the last write wins: calling
	/// WriteLabel16 with one value and then WriteLabel25 with another leaves the second value for
	/// every reader.
	/// </summary>
	public void WriteLabel16(string value)
	{
		this.label = value;
	}
	public System.Nullable<System.Guid> ReadId17()
	{
		return this.id;
	}
	public System.Nullable<System.Guid> ReadId18()
	{
		return this.id;
	}
	public LoginResult ReadItem19()
	{
		return this.item;
	}
	public LoginResult ReadItem20()
	{
		return this.item;
	}
	public void WriteId21(System.Nullable<System.Guid> value)
	{
		this.id = value;
	}
	public LoginResult ReadItem22()
	{
		return this.item;
	}
	public System.Nullable<System.Guid> ReadId23()
	{
		return this.id;
	}
	public string ReadLabel24()
	{
		return this.label;
	}
	public void WriteLabel25(string value)
	{
		this.label = value;
	}
	public string ReadLabel26()
	{
		return this.label;
	}
	public LoginResult ReadItem27()
	{
		return this.item;
	}
	public void WriteLabel28(string value)
	{
		this.label = value;
	}
	public LoginResult ReadItem29()
	{
		return this.item;
	}
	public void WriteLabel31(string value)
	{
		this.label = value;
	}
	public System.Nullable<System.Guid> ReadId32()
	{
		return this.id;
	}
	public string ReadLabel35()
	{
		return this.label;
	}
	public void WriteLabel36(string value)
	{
		this.label = value;
	}
	public void WriteLabel37(string value)
	{
		this.label = value;
	}
	public string ReadLabel38()
	{
		return this.label;
	}
	public LoginResult ReadItem39()
	{
		return this.item;
	}
	public void WriteId40(System.Nullable<System.Guid> value)
	{
		this.id = value;
	}
	/// <summary>
	/// The id is a Nullable struct, so the caller gets a copy; changing the returned value does not
	/// alter the stored id.
	/// </summary>
	public System.Nullable<System.Guid> ReadId41()
	{
		return this.id;
	}
	public void WriteLabel42(string value)
	{
		this.label = value;
	}
	public void WriteLabel43(string value)
	{
		this.label = value;
	}
	public void WriteId44(System.Nullable<System.Guid> value)
	{
		this.id = value;
	}
	public System.Nullable<System.Guid> ReadId45()
	{
		return this.id;
	}
	public System.Nullable<System.Guid> ReadId46()
	{
		return this.id;
	}
	public System.Nullable<System.Guid> ReadId47()
	{
		return this.id;
	}
	public string ReadLabel48()
	{
		return this.label;
	}
	public LoginResult ReadItem49()
	{
		return this.item;
	}
	public LoginResult ReadItem50()
	{
		return this.item;
	}
	/// <summary>
	/// The private setter makes item read-only to outside code; only the constructor of this class
	/// assigns it.
	/// </summary>
	public LoginResult Item
	{
		get
		{
			return this.item;
		}
		private set
		{
			this.item = value;
		}
	}
	public void WriteLabel52(string value)
	{
		this.label = value;
	}
	public LoginResult ReadItem54()
	{
		return this.item;
	}
	public LoginResult ReadItem56()
	{
		return this.item;
	}
	public LoginResult ReadItem57()
	{
		return this.item;
	}
	public System.Nullable<System.Guid> ReadId58()
	{
		return this.id;
	}
	public string ReadLabel59()
	{
		return this.label;
	}
	public void WriteLabel60(string value)
	{
		this.label = value;
	}
	public LoginResult ReadItem61()
	{
		return this.item;
	}
	public void WriteId62(System.Nullable<System.Guid> value)
	{
		this.id = value;
	}
	public System.Nullable<System.Guid> ReadId63()
	{
		return this.id;
	}
	public System.Nullable<System.Guid> ReadId64()
	{
		return this.id;
	}
	public System.Nullable<System.Guid> ReadId65()
	{
		return this.id;
	}
	public System.Nullable<System.Guid> ReadId66()
	{
		return this.id;
	}
	public void WriteLabel67(string value)
	{
		this.label = value;
	}
	public LoginResult ReadItem68()
	{
		return this.item;
	}
	public System.Nullable<System.Guid> ReadId69()
	{
		return this.id;
	}
	public string ReadLabel70()
	{
		return this.label;
	}
	public void WriteLabel71(string value)
	{
		this.label = value;
	}
	public LoginResult ReadItem72()
	{
		return this.item;
	}
	public void WriteLabel73(string value)
	{
		this.label = value;
	}
	public LoginResult ReadItem75()
	{
		return this.item;
	}
	public void WriteId76(System.Nullable<System.Guid> value)
	{
		this.id = value;
	}
	public void WriteId77(System.Nullable<System.Guid> value)
	{
		this.id = value;
	}
	/// <summary>
	/// A label written here is at once visible through Label and every ReadLabel method, since they
	/// all read the same field.
	/// </summary>
	public void WriteLabel80(string value)
	{
		this.label = value;
	}
	public void WriteLabel81(string value)
	{
		this.label = value;
	}
	public System.Nullable<System.Guid> ReadId82()
	{
		return this.id;
	}
	public void WriteLabel85(string value)
	{
		this.label = value;
	}
	public LoginResult ReadItem86()
	{
		return this.item;
	}
	public LoginResult ReadItem87()
	{
		return this.item;
	}
	public void WriteLabel88(string value)
	{
		this.label = value;
	}
	public string ReadLabel89()
	{
		return this.label;
	}
	public System.Nullable<System.Guid> ReadId91()
	{
		return this.id;
	}
	public System.Nullable<System.Guid> ReadId92()
	{
		return this.id;
	}
	public void WriteLabel93(string value)
	{
		this.label = value;
	}
	public string ReadLabel94()
	{
		return this.label;
	}
	public System.Nullable<System.Guid> ReadId95()
	{
		return this.id;
	}
	public LoginResult ReadItem97()
	{
		return this.item;
	}
	public string ReadLabel98()
	{
		return this.label;
	}
	public void WriteId99(System.Nullable<System.Guid> value)
	{
		this.id = value;
	}
	public void WriteId100(System.Nullable<System.Guid> value)
	{
		this.id = value;
	}
	public void WriteLabel101(string value)
	{
		this.label = value;
	}
	public System.Nullable<System.Guid> ReadId102()
	{
		return this.id;
	}
	public System.Nullable<System.Guid> ReadId103()
	{
		return this.id;
	}
	public void WriteId104(System.Nullable<System.Guid> value)
	{
		this.id = value;
	}
	public void WriteLabel105(string value)
	{
		this.label = value;
	}
	public void WriteLabel106(string value)
	{
		this.label = value;
	}
	public void WriteLabel107(string value)
	{
		this.label = value;
	}
	public System.Nullable<System.Guid> ReadId108()
	{
		return this.id;
	}
	public void WriteId109(System.Nullable<System.Guid> value)
	{
		this.id = value;
	}
	public LoginResult ReadItem110()
	{
		return this.item;
	}
	public System.Nullable<System.Guid> ReadId111()
	{
		return this.id;
	}
	public string ReadLabel112()
	{
		return this.label;
	}
	public string ReadLabel113()
	{
		return this.label;
	}
	public LoginResult ReadItem114()
	{
		return this.item;
	}
	/// <summary>
	/// Reads and writes the same field as every ReadId and WriteId method, so setting Id to null
	/// and then calling ReadId5 returns null.
	/// </summary>
	public System.Nullable<System.Guid> Id
	{
		get
		{
			return this.id;
		}
		set
		{
			this.id = value;
		}
	}
	public LoginResult ReadItem117()
	{
		return this.item;
	}
	public string ReadLabel118()
	{
		return this.label;
	}
	public void WriteLabel120(string value)
	{
		this.label = value;
	}
	public string ReadLabel121()
	{
		return this.label;
	}
	public void WriteLabel122(string value)
	{
		this.label = value;
	}
	public string ReadLabel123()
	{
		return this.label;
	}
	public System.Nullable<System.Guid> ReadId124()
	{
		return this.id;
	}
	public string ReadLabel125()
	{
		return this.label;
	}
	public void WriteId126(System.Nullable<System.Guid> value)
	{
		this.id = value;
	}
	/// <summary>
	/// Shares its field with the ReadLabel and WriteLabel methods, and raises no event when the
	/// value changes.
	/// </summary>
	public string Label
	{
		get
		{
			return this.label;
		}
		set
		{
			this.label = value;
		}
	}
	public string ReadLabel128()
	{
		return this.label;
	}
	public LoginResult ReadItem129()
	{
		return this.item;
	}
	public string ReadLabel131()
	{
		return this.label;
	}
	public string ReadLabel132()
	{
		return this.label;
	}
	public string ReadLabel135()
	{
		return this.label;
	}
	public LoginResult ReadItem137()
	{
		return this.item;
	}
	/// <summary>
	/// Stores the argument through the private setter without any check and leaves id and label at
	/// their default of null.
	/// </summary>
	public DocumentRecord(LoginResult item)
	{
		this.Item = item;
	}
	public LoginResult ReadItem139()
	{
		return this.item;
	}
	public System.Nullable<System.Guid> ReadId141()
	{
		return this.id;
	}
	public LoginResult ReadItem142()
	{
		return this.item;
	}
	public System.Nullable<System.Guid> ReadId143()
	{
		return this.id;
	}
	/// <summary>
	/// Like every other id writer, this replaces the value in place, so two writes in a row keep
	/// only the second.
	/// </summary>
	public void WriteId144(System.Nullable<System.Guid> value)
	{
		this.id = value;
	}
}
