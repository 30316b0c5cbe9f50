using System;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace BriveMex.DataModel.Migrations
{
	[DbContext(typeof(DataContext))]
	[Migration("20210406081407_AddInstallProEntities1")]
	public partial class AddInstallProEntities1 : Migration
	{
		/// <summary>
		/// Creates the installation tables that Down drops. The reclamation tables have the shape
		/// that ip-10_9 gives their successors, the shortage order tables, when it replaces them.
		/// </summary>
		protected override void Up(MigrationBuilder migrationBuilder)
		{
			// ReclamationType is created first because Reclamation's foreign key below needs it to
			// exist. Every CreateTable in this method comes after the tables its keys point at,
			// since SQL Server rejects a key to a table that is not there yet.
			migrationBuilder.CreateTable(
				name: "ReclamationType",
				columns: table => new
				{
					Id = table.Column<int>(nullable: false)
						.Annotation("SqlServer:Identity", "1, 1"),
					CommonStatus = table.Column<DateTime>(type: "datetime2", nullable: false),
					ModifiedDateTime = table.Column<DateTime>(type: "datetime2", nullable: false),
					CreateUser = table.Column<string>(nullable: true),
					ModifyUser = table.Column<string>(nullable: true)
				},
				constraints: table =>
				{
					table.PrimaryKey("PK_ReclamationType", x => x.Id);
				});

			migrationBuilder.CreateTable(
				name: "Reclamation",
				columns: table => new
				{
					Id = table.Column<int>(nullable: false)
						.Annotation("SqlServer:Identity", "1, 1"),
					CommonStatus = table.Column<DateTime>(type: "datetime2", nullable: false),
					ModifiedDateTime = table.Column<DateTime>(type: "datetime2", nullable: false),
					CreateUser = table.Column<string>(nullable: true),
					ModifyUser = table.Column<string>(nullable: true),
					IsFactorCreated = table.Column<bool>(nullable: false),
					ReclamationTypeId = table.Column<int>(nullable: false),
					IsClosed = table.Column<bool>(nullable: false),
					CreditDays = table.Column<int>(nullable: true)
				},
				constraints: table =>
				{
					table.PrimaryKey("PK_Reclamation", x => x.Id);
					// Restrict: a ReclamationType cannot be deleted while any Reclamation still
					// uses it. Reassign or delete those reclamations first.
					table.ForeignKey(
						name: "FK_Reclamation_ReclamationType_ReclamationTypeId",
						column: x => x.ReclamationTypeId,
						principalTable: "ReclamationType",
						principalColumn: "Id",
						onDelete: ReferentialAction.Restrict);
				});

			migrationBuilder.CreateTable(
				name: "ReclamationRow",
				columns: table => new
				{
					Id = table.Column<int>(nullable: false)
						.Annotation("SqlServer:Identity", "1, 1"),
					CommonStatus = table.Column<DateTime>(type: "datetime2", nullable: false),
					ModifiedDateTime = table.Column<DateTime>(type: "datetime2", nullable: false),
					Description = table.Column<string>(nullable: true),
					ReclamationId = table.Column<int>(nullable: false),
					Text = table.Column<string>(nullable: true),
					DepartmentId = table.Column<int>(nullable: false)
				},
				constraints: table =>
				{
					table.PrimaryKey("PK_ReclamationRow", x => x.Id);
					// Deleting a Reclamation deletes all of its rows in the same statement.
					table.ForeignKey(
						name: "FK_ReclamationRow_Reclamation_ReclamationId",
						column: x => x.ReclamationId,
						principalTable: "Reclamation",
						principalColumn: "Id",
						onDelete: ReferentialAction.Cascade);
				});

			migrationBuilder.CreateTable(
				name: "PhaseItem",
				columns: table => new
				{
					Id = table.Column<int>(type: "int", nullable: false)
						.Annotation("SqlServer:Identity", "1, 1"),
					Code = table.Column<string>(type: "nvarchar(max)", nullable: true),
					Description = table.Column<string>(type: "nvarchar(max)", nullable: true),
					CreatedDate = table.Column<DateTime>(type: "datetime2", nullable: false),
					ModifiedDate = table.Column<DateTime>(type: "datetime2", nullable: false)
				},
				constraints: table =>
				{
					table.PrimaryKey("PK_PhaseItem", x => x.Id);
				});

			migrationBuilder.CreateTable(
				name: "PhaseType",
				columns: table => new
				{
					Id = table.Column<int>(type: "int", nullable: false)
						.Annotation("SqlServer:Identity", "1, 1"),
					Code = table.Column<string>(type: "nvarchar(max)", nullable: true),
					Description = table.Column<string>(type: "nvarchar(max)", nullable: true),
					InstallationStatus = table.Column<int>(type: "int", nullable: false),
					CreatedDate = table.Column<DateTime>(type: "datetime2", nullable: false),
					ModifiedDate = table.Column<DateTime>(type: "datetime2", nullable: false)
				},
				constraints: table =>
				{
					table.PrimaryKey("PK_PhaseType", x => x.Id);
				});

			migrationBuilder.CreateTable(
				name: "PhaseItemType",
				columns: table => new
				{
					Id = table.Column<int>(type: "int", nullable: false)
						.Annotation("SqlServer:Identity", "1, 1"),
					PhaseItemId = table.Column<int>(type: "int", nullable: false),
					PhaseTypeId = table.Column<int>(type: "int", nullable: false),
					CreatedDate = table.Column<DateTime>(type: "datetime2", nullable: false),
					ModifiedDate = table.Column<DateTime>(type: "datetime2", nullable: false)
				},
				constraints: table =>
				{
					table.PrimaryKey("PK_PhaseItemType", x => x.Id);
					// Deleting a PhaseItem or a PhaseType removes every PhaseItemType link that
					// names it.
					table.ForeignKey(
						name: "FK_PhaseItemType_PhaseItem_PhaseItemId",
						column: x => x.PhaseItemId,
						principalTable: "PhaseItem",
						principalColumn: "Id",
						onDelete: ReferentialAction.Cascade);
					table.ForeignKey(
						name: "FK_PhaseItemType_PhaseType_PhaseTypeId",
						column: x => x.PhaseTypeId,
						principalTable: "PhaseType",
						principalColumn: "Id",
						onDelete: ReferentialAction.Cascade);
				});

			migrationBuilder.CreateTable(
				name: "ApartmentDesignLog",
				columns: table => new
				{
					Id = table.Column<int>(type: "int", nullable: false)
						.Annotation("SqlServer:Identity", "1, 1"),
					LogText = table.Column<string>(type: "nvarchar(max)", nullable: true),
					Username = table.Column<string>(type: "nvarchar(max)", nullable: true),
					ApartmentDesignId = table.Column<int>(type: "int", nullable: false),
					CreatedDate = table.Column<DateTime>(type: "datetime2", nullable: false),
					ModifiedDate = table.Column<DateTime>(type: "datetime2", nullable: false)
				},
				constraints: table =>
				{
					table.PrimaryKey("PK_ApartmentDesignLog", x => x.Id);
					// ApartmentDesign and FileData are created by InitialCreate. That migration
					// has to be applied before this one, or these keys cannot be created.
					table.ForeignKey(
						name: "FK_ApartmentDesignLog_ApartmentDesign_ApartmentDesignId",
						column: x => x.ApartmentDesignId,
						principalTable: "ApartmentDesign",
						principalColumn: "Id",
						onDelete: ReferentialAction.Cascade);
				});

			migrationBuilder.CreateTable(
				name: "InstallationStep",
				columns: table => new
				{
					Id = table.Column<int>(type: "int", nullable: false)
						.Annotation("SqlServer:Identity", "1, 1"),
					PhaseTypeId = table.Column<int>(type: "int", nullable: false),
					ApartmentDesignId = table.Column<int>(type: "int", nullable: false),
					SignatureId = table.Column<int>(type: "int", nullable: true),
					Comment = table.Column<string>(type: "nvarchar(max)", nullable: true),
					CreatedDate = table.Column<DateTime>(type: "datetime2", nullable: false),
					ModifiedDate = table.Column<DateTime>(type: "datetime2", nullable: false)
				},
				constraints: table =>
				{
					table.PrimaryKey("PK_InstallationStep", x => x.Id);
					table.ForeignKey(
						name: "FK_InstallationStep_ApartmentDesign_ApartmentDesignId",
						column: x => x.ApartmentDesignId,
						principalTable: "ApartmentDesign",
						principalColumn: "Id",
						onDelete: ReferentialAction.Cascade);
					// No onDelete gives NoAction, so a FileData row used as a signature cannot be
					// deleted while a step points at it. SignatureId is nullable, so a step may
					// have no signature at all.
					table.ForeignKey(
						name: "FK_InstallationStep_FileData_SignatureId",
						column: x => x.SignatureId,
						principalTable: "FileData",
						principalColumn: "Id");
					table.ForeignKey(
						name: "FK_InstallationStep_PhaseType_PhaseTypeId",
						column: x => x.PhaseTypeId,
						principalTable: "PhaseType",
						principalColumn: "Id",
						onDelete: ReferentialAction.Cascade);
				});

			migrationBuilder.CreateTable(
				name: "ApartmentDesignPicture",
				columns: table => new
				{
					Id = table.Column<int>(type: "int", nullable: false)
						.Annotation("SqlServer:Identity", "1, 1"),
					ApartmentDesignId = table.Column<int>(type: "int", nullable: false),
					ReclamationRowId = table.Column<int>(type: "int", nullable: true),
					InstallationStepId = table.Column<int>(type: "int", nullable: true),
					PictureId = table.Column<int>(type: "int", nullable: false),
					CreatedDate = table.Column<DateTime>(type: "datetime2", nullable: false),
					ModifiedDate = table.Column<DateTime>(type: "datetime2", nullable: false)
				},
				constraints: table =>
				{
					table.PrimaryKey("PK_ApartmentDesignPicture", x => x.Id);
					table.ForeignKey(
						name: "FK_ApartmentDesignPicture_ApartmentDesign_ApartmentDesignId",
						column: x => x.ApartmentDesignId,
						principalTable: "ApartmentDesign",
						principalColumn: "Id",
						onDelete: ReferentialAction.Cascade);
					table.ForeignKey(
						name: "FK_ApartmentDesignPicture_FileData_PictureId",
						column: x => x.PictureId,
						principalTable: "FileData",
						principalColumn: "Id",
						onDelete: ReferentialAction.Cascade);
					// NoAction: an InstallationStep that still has pictures cannot be deleted
					// until they are removed or their InstallationStepId is set to null.
					table.ForeignKey(
						name: "FK_ApartmentDesignPicture_InstallationStep_InstallationStepId",
						column: x => x.InstallationStepId,
						principalTable: "InstallationStep",
						principalColumn: "Id");
					// This Restrict meets the cascade from Reclamation to ReclamationRow. Deleting
					// a Reclamation fails while any of its rows still has pictures, because the
					// cascade would remove rows these pictures point at.
					table.ForeignKey(
						name: "FK_ApartmentDesignPicture_ReclamationRow_ReclamationRowId",
						column: x => x.ReclamationRowId,
						principalTable: "ReclamationRow",
						principalColumn: "Id",
						onDelete: ReferentialAction.Restrict);
				});

			migrationBuilder.CreateTable(
				name: "InstallationStepCheckList",
				columns: table => new
				{
					Id = table.Column<int>(type: "int", nullable: false)
						.Annotation("SqlServer:Identity", "1, 1"),
					Checked = table.Column<bool>(type: "bit", nullable: false),
					ItemId = table.Column<int>(type: "int", nullable: false),
					InstallationStepId = table.Column<int>(type: "int", nullable: true),
					CreatedDate = table.Column<DateTime>(type: "datetime2", nullable: false),
					ModifiedDate = table.Column<DateTime>(type: "datetime2", nullable: false)
				},
				constraints: table =>
				{
					table.PrimaryKey("PK_InstallationStepCheckList", x => x.Id);
					// NoAction on a nullable key: a checklist entry may have no step, and a step
					// with entries cannot be deleted until they are cleared.
					table.ForeignKey(
						name: "FK_InstallationStepCheckList_InstallationStep_InstallationStepId",
						column: x => x.InstallationStepId,
						principalTable: "InstallationStep",
						principalColumn: "Id");
					// Deleting a PhaseItem deletes every checklist entry that uses it.
					table.ForeignKey(
						name: "FK_InstallationStepCheckList_PhaseItem_ItemId",
						column: x => x.ItemId,
						principalTable: "PhaseItem",
						principalColumn: "Id",
						onDelete: ReferentialAction.Cascade);
				});

			// SQL Server does not index foreign key columns on its own. These indexes serve joins
			// and the lookups that cascades and key checks make on delete.
			migrationBuilder.CreateIndex(
				name: "IX_PhaseItemType_PhaseItemId",
				table: "PhaseItemType",
				column: "PhaseItemId");

			migrationBuilder.CreateIndex(
				name: "IX_PhaseItemType_PhaseTypeId",
				table: "PhaseItemType",
				column: "PhaseTypeId");

			migrationBuilder.CreateIndex(
				name: "IX_ApartmentDesignLog_ApartmentDesignId",
				table: "ApartmentDesignLog",
				column: "ApartmentDesignId");

			migrationBuilder.CreateIndex(
				name: "IX_InstallationStep_ApartmentDesignId",
				table: "InstallationStep",
				column: "ApartmentDesignId");

			migrationBuilder.CreateIndex(
				name: "IX_InstallationStep_PhaseTypeId",
				table: "InstallationStep",
				column: "PhaseTypeId");

			migrationBuilder.CreateIndex(
				name: "IX_InstallationStep_SignatureId",
				table: "InstallationStep",
				column: "SignatureId");

			migrationBuilder.CreateIndex(
				name: "IX_ApartmentDesignPicture_ApartmentDesignId",
				table: "ApartmentDesignPicture",
				column: "ApartmentDesignId");

			migrationBuilder.CreateIndex(
				name: "IX_ApartmentDesignPicture_InstallationStepId",
				table: "ApartmentDesignPicture",
				column: "InstallationStepId");

			migrationBuilder.CreateIndex(
				name: "IX_ApartmentDesignPicture_PictureId",
				table: "ApartmentDesignPicture",
				column: "PictureId");

			migrationBuilder.CreateIndex(
				name: "IX_ApartmentDesignPicture_ReclamationRowId",
				table: "ApartmentDesignPicture",
				column: "ReclamationRowId");

			migrationBuilder.CreateIndex(
				name: "IX_InstallationStepCheckList_InstallationStepId",
				table: "InstallationStepCheckList",
				column: "InstallationStepId");

			migrationBuilder.CreateIndex(
				name: "IX_InstallationStepCheckList_ItemId",
				table: "InstallationStepCheckList",
				column: "ItemId");

			// This table can follow the index block because both tables it points at already exist
			// by this point: Reclamation above, and ApartmentDesign from InitialCreate.
			migrationBuilder.CreateTable(
				name: "ApartmentDesignReclamation",
				columns: table => new
				{
					Id = table.Column<int>(nullable: false)
						.Annotation("SqlServer:Identity", "1, 1"),
					CommonStatus = table.Column<DateTime>(type: "datetime2", nullable: false),
					ModifiedDateTime = table.Column<DateTime>(type: "datetime2", nullable: false),
					ApartmentDesignId = table.Column<int>(nullable: false),
					ReclamationId = table.Column<int>(nullable: false)
				},
				constraints: table =>
				{
					table.PrimaryKey("PK_ApartmentDesignReclamation", x => x.Id);
					// Both keys cascade, so deleting either the ApartmentDesign or the Reclamation
					// removes the link rows between them.
					table.ForeignKey(
						name: "FK_ApartmentDesignReclamation_ApartmentDesign_ApartmentDesignId",
						column: x => x.ApartmentDesignId,
						principalTable: "ApartmentDesign",
						principalColumn: "Id",
						onDelete: ReferentialAction.Cascade);
					table.ForeignKey(
						name: "FK_ApartmentDesignReclamation_Reclamation_ReclamationId",
						column: x => x.ReclamationId,
						principalTable: "Reclamation",
						principalColumn: "Id",
						onDelete: ReferentialAction.Cascade);
				});

			migrationBuilder.CreateIndex(
				name: "IX_ApartmentDesignReclamation_ApartmentDesignId",
				table: "ApartmentDesignReclamation",
				column: "ApartmentDesignId");

			migrationBuilder.CreateIndex(
				name: "IX_ApartmentDesignReclamation_ReclamationId",
				table: "ApartmentDesignReclamation",
				column: "ReclamationId");

			migrationBuilder.CreateIndex(
				name: "IX_Reclamation_ReclamationTypeId",
				table: "Reclamation",
				column: "ReclamationTypeId");

			migrationBuilder.CreateIndex(
				name: "IX_ReclamationRow_ReclamationId",
				table: "ReclamationRow",
				column: "ReclamationId");
		}
	}
}
