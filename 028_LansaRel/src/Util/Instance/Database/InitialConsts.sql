-- Constant rows of an instance database: the unclassified access level, the document types by
-- extension and the metadata driver of each document type.
INSERT INTO AccessLevel (Lvl, Name, Description) VALUES (0, 'Unclassified', 'Documents without an access level');
INSERT INTO DocumentsType (Extension, SchemaID) VALUES
	('.eml', 'EMail'), ('.msg', 'EMail'),
	('.jpg', 'Image'), ('.jpeg', 'Image'), ('.gif', 'Image'), ('.png', 'Image'), ('.bmp', 'Image'), ('.tif', 'Image'), ('.tiff', 'Image'),
	('.mp3', 'MP3'), ('.mpg', 'MPEG'), ('.mpeg', 'MPEG'),
	('.doc', 'MsWord'), ('.dot', 'MsTemplate'), ('.xls', 'MsExcel'), ('.ppt', 'MsPowerPoint'), ('.pps', 'MsPowerPoint'),
	('.mpp', 'MsProject'), ('.vsd', 'MsVisio'),
	('.odt', 'OpenDocument'), ('.ods', 'OpenDocument'), ('.odp', 'OpenDocument'),
	('.pdf', 'PDF'), ('.rar', 'RAR'), ('.rtf', 'RTF'), ('.txt', 'Text'), ('.zip', 'ZIP'),
	('.dwg', 'CAD'), ('.htm', 'Web'), ('.html', 'Web');
INSERT INTO DocumentsTypeDriver (SchemaID, Driver) VALUES
	('File', 'OSDriver.dll'), ('EMail', 'EMailDriver.dll'), ('XMP', 'XMPDriver.dll'), ('Image', 'ImageDriver.dll'),
	('MP3', 'MP3Driver.dll'), ('PDF', 'PDFDriver.dll'), ('OpenDocument', 'OpenDocumentDriver.dll'),
	('MsWord', 'OfficeDriver.dll'), ('MsTemplate', 'OfficeDriver.dll'), ('MsExcel', 'OfficeDriver.dll'),
	('MsPowerPoint', 'OfficeDriver.dll'), ('MsProject', 'OfficeDriver.dll'), ('MsVisio', 'OfficeDriver.dll');
