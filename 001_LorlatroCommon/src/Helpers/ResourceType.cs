/*
 * Kinds of resource, numbered contiguously from 0 (NotDefined) to 13 (Video), with no gaps.
 */
namespace Lorlatro.Common.Helpers
{
	public enum ResourceType
	{
		NotDefined,

		Bulletin,

		Ibook,

		InstructionsForUse,

        Playbook,

        Playsheet,

        Collection,

        Podcast,

        Document = 8,

        Image = 9,

        Presentation = 10,

        Procedure = 11,

        Spreadsheet = 12,

        Video = 13
	}
}
