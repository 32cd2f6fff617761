namespace Lorlatro.Common.Helpers
{
	public enum ResourceType
	{
		/// <summary>
		/// NotDefined is the default value, 0.
		/// </summary>
		NotDefined,

		Bulletin,

		Ibook,

		InstructionsForUse,

        Playbook,

        Playsheet,

        Collection,

        Podcast
	}
}
