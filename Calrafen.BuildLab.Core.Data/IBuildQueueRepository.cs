/*
 * Contract for queue storage: add entries, read or remove one by a long id, count its delivery
 * attempts, and count all entries.
 */
using Calrafen.BuildLab.Core.Model;

namespace Calrafen.BuildLab.Core.Data
{
	public interface IBuildQueueRepository
	{
		void PushBuildToQueue(QueueEntry entry);
		QueueEntry PeekNextBuildOnQueue(long id);
		QueueEntry PopBuildFromQueue(long id);
		void IncrementBuildDeliveryAttempts(long id);
		long QueueEntryCount();
	}
}
