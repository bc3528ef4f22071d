/*
 * A value type that describes one avatar part by its category and the prefab, mesh and material it
 * uses, together with its remaining time.
 */
namespace GameBase
{
    // 形象部件。
    public struct TAvatarItem
    {
        public string type;         // 部件类别（eye、skin、cloth、hair...）
        public string combineId;    // 组合键 prefab/meshId/matId
        public string prefab;
        public string meshId;
        public string matId;
        public long remainTime;     // 剩余时间，-1 为不限时

        public void clear()
        {
            type = string.Empty;
            combineId = string.Empty;
            prefab = string.Empty;
            meshId = string.Empty;
            matId = string.Empty;
            remainTime = -1;
        }

        public bool isEmpty()
        {
            // An item counts as empty when it names neither a mesh nor a material, even if type or
            // prefab are set.
            return string.IsNullOrEmpty(meshId) && string.IsNullOrEmpty(matId);
        }

        public static bool avatarIsEquals(TAvatarItem a, TAvatarItem b)
        {
            // Comparison ignores case and leaves out combineId and remainTime, so the same part
            // with different time left counts as equal.
            return SysImport.strIsEqualIgnoreCase(a.type, b.type) &&
                   SysImport.strIsEqualIgnoreCase(a.prefab, b.prefab) &&
                   SysImport.strIsEqualIgnoreCase(a.meshId, b.meshId) &&
                   SysImport.strIsEqualIgnoreCase(a.matId, b.matId);
        }
    }
}
