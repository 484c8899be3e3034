/// <summary>
/// Named string value that Term.Get puts in place of {name}.
/// </summary>
public class Variable
{
	public string			m_name;
	public string			m_value;

	public Variable()
	{
	}

	public void Reset()
	{
		m_name = string.Empty;
		m_value = string.Empty;
	}
};
