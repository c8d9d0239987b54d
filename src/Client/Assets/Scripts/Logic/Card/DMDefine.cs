namespace ZaldaDor
{
    public static class DMDefine
    {
        // Custom message ids of the player card edit: the save is the request "remend my card" (1012),
        // whose data are card param ids, each followed by its value, as uiPhotoView sends the head photo (16)
        public enum enumPlayerProperyOpType
        {
            OpType_Replace = (int)ZaldaDor.Net.CustomClient.CustomClient_Remend_My_Card,      // replace the card data that follows
        }

        // Card data ids (enumCardParams), each followed by its value
        public enum enumPlayerProperyData
        {
            EnumProperty_Description = (int)ZaldaDor.Logic.enumCardParams.enumCardParam_Description,
            EnumProperty_Sign = (int)ZaldaDor.Logic.enumCardParams.enumCardParam_ProfileSign,
            EnumProperty_Home = (int)ZaldaDor.Logic.enumCardParams.enumCardParam_Home,
            EnumProperty_CurTitleID = (int)ZaldaDor.Logic.enumCardParams.enumCardParam_TitleID,
            EnumProperty_StarSignID = (int)ZaldaDor.Logic.enumCardParams.enumCardParam_StarSign,
        }
    }
}
