/*
 * Record that links an assistant skill effect type to an assistant level and an effect amount.
 */
namespace Data
{
    public class AssistentSkillInfo
    {
        public AssistentSkillType effectType;
        public int assistantLevel;
        public int effectAmount;
    }
}
