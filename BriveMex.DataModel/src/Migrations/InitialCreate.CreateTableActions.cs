using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Migrations.Operations;
using Microsoft.EntityFrameworkCore.Migrations.Operations.Builders;

namespace BriveMex.DataModel.Migrations
{
    public partial class InitialCreate : Migration
    {
        private sealed partial class CreateTableActions
        {
            public static readonly CreateTableActions Instance = new CreateTableActions();

            internal void CreateTagDesignTable(CreateTableBuilder<TagDesignKey<OperationBuilder<AddColumnOperation>, OperationBuilder<AddColumnOperation>>> table)
            {
                table.PrimaryKey("PK_TagDesign", x => new TagDesignKey<OperationBuilder<AddColumnOperation>, OperationBuilder<AddColumnOperation>>(x.Tag_Id, x.Design_Id));
                table.ForeignKey(
                    name: "FK_TagDesign_Design_Design_Id",
                    column: x => x.Design_Id,
                    principalTable: "Design",
                    principalColumn: "Id",
                    onDelete: ReferentialAction.Cascade,
                    onUpdate: ReferentialAction.NoAction);
                table.ForeignKey(
                    name: "FK_TagDesign_Tag_Tag_Id",
                    column: x => x.Tag_Id,
                    principalTable: "Tag",
                    principalColumn: "Id",
                    onDelete: ReferentialAction.Cascade,
                    onUpdate: ReferentialAction.NoAction);
            }

            internal void CreateColorSelectionValueColorLinkTable(CreateTableBuilder<ColorSelectionLinkRow<OperationBuilder<AddColumnOperation>, OperationBuilder<AddColumnOperation>>> table)
            {
                table.PrimaryKey("PK_ColorSelectionValueColorLink", x => new ColorSelectionLinkEntity<OperationBuilder<AddColumnOperation>, OperationBuilder<AddColumnOperation>>(x.Color_Id, x.SelectionValueColorLink_Id));
                table.ForeignKey(
                    name: "FK_ColorSelectionValueColorLink_Color_Color_Id",
                    column: x => x.Color_Id,
                    principalTable: "Color",
                    principalColumn: "Id",
                    onDelete: ReferentialAction.Cascade,
                    onUpdate: ReferentialAction.NoAction);
                table.ForeignKey(
                    name: "FK_ColorSelectionValueColorLink_SelectionValueColorLink_SelectionValueColorLink_Id",
                    column: x => x.SelectionValueColorLink_Id,
                    principalTable: "SelectionValueColorLink",
                    principalColumn: "Id",
                    onDelete: ReferentialAction.Cascade,
                    onUpdate: ReferentialAction.NoAction);
            }
        }
    }
}
