/*
 * Decides whether an exception counts as a communication failure.
 */
using System;

namespace Velvivio.Toolkit
{
	public interface IExceptionChecker
	{
		bool IsCommunicationException(Exception exception);
	}
}
