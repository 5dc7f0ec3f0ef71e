using System;

namespace Logic.Facades
{
	/// <summary>
	/// Thrown when premium currency cannot cover the completion price.
	/// </summary>
	public class NeedMoreBucksException : Exception
	{
		public NeedMoreBucksException() : base()
		{

		}
	}

	/// <summary>
	/// Thrown when storage cannot take all the resource rewards.
	/// </summary>
	public class NeedMoreStorageException : Exception
	{
		public NeedMoreStorageException() : base()
		{
		}
	}

	public class QuestNotCompletedException : Exception
	{
		public QuestNotCompletedException() : base()
		{
		}
	}

	/// <summary>
	/// Thrown when a claim still lacks sportsmen.
	/// </summary>
	public class NeedMoreSportsmensException : Exception
	{
		public NeedMoreSportsmensException() : base()
		{
		}
	}
}
