using System.Collections.Generic;
using System.Linq;

namespace Bralerio.AppServices.Exception
{
	public enum ErrorTypes
	{
		Message
	}

	public enum SeverityTypes
	{
		Warning
	}

	/// <summary>One business error.</summary>
	public class Error
	{
		public Error(ErrorTypes type, SeverityTypes severity, int number, string source, string description)
		{
			Type = type;
			Description = description;
		}

		public ErrorTypes Type { get; private set; }
		public string Description { get; private set; }
	}

	/// <summary>The business errors collected by one operation.</summary>
	public class ErrorCollection : List<Error>
	{
		/// <summary>Adds a message from the database as a business message.</summary>
		public void Add(string message)
		{
			Add(new Error(ErrorTypes.Message, SeverityTypes.Warning, 0, "", message));
		}

		public ErrorCollection Filter(ErrorTypes type)
		{
			ErrorCollection filtered = new ErrorCollection();
			filtered.AddRange(this.Where(error => error.Type == type));
			return filtered;
		}
	}

	/// <summary>An application exception; a business refusal carries its collected messages.</summary>
	public class Exception : System.Exception
	{
		public Exception(ErrorCollection errors)
			: base(string.Join("\n", errors.Select(error => error.Description)))
		{
		}

		public Exception(string message, System.Exception innerException)
			: base(message, innerException)
		{
		}
	}
}
